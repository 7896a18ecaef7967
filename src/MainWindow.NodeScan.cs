using System.Windows.Forms;

namespace WelneLix
{
    public partial class MainWindow
    {
        /// <summary>
        /// What a node scan works on: the window and the path of the mbox file behind the node.
        /// </summary>
        private sealed class ExportArguments
        {
            public MainWindow Window;
            public string Caption;
        }

        /// <summary>
        /// Runs the full label scan of the file named by Arguments into Node, on the thread that starts it.
        /// </summary>
        private sealed class NodeApplier
        {
            public ExportArguments Arguments;
            public TreeNode Node;

            public void SelectNodeWithCaption()
            {
                Arguments.Window.ScanMboxFile(Node, Arguments.Caption, false);
            }
        }
    }
}
