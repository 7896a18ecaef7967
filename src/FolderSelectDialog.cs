using System;
using System.Windows.Forms;

namespace FolderSelect
{
    /// <summary>
    /// Asks for a folder with the folder dialog of Windows Forms; FileName holds the folder chosen.
    /// </summary>
    public class FolderSelectDialog
    {
        public string FileName { get; private set; } = string.Empty;

        /// <summary>
        /// Shows the dialog over the window of hWndOwner; true when a folder was chosen.
        /// </summary>
        public bool ShowDialog(IntPtr hWndOwner)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog(Control.FromHandle(hWndOwner)) != DialogResult.OK)
                    return false;
                FileName = dialog.SelectedPath;
                return true;
            }
        }
    }
}
