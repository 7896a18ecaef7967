using System;
using System.Windows.Forms;

namespace WelneLix
{
    /// <summary>
    /// Entry point: runs the main window.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainWindow());
        }
    }
}
