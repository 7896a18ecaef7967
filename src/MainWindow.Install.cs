using System.Windows.Forms;

namespace WelneLix
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Runs once the installer started by the install button has exited; the window waited for it behind the
        /// installer's own windows. The window comes back to the front on its conversion tab, whose export options
        /// ResetOptions then puts back to their defaults.
        /// </summary>
        private void ForceExport()
        {
            mainTabs.SelectedTab = wizardTab;
            Activate();
        }
    }
}
