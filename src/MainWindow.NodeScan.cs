using System.Windows.Forms;

namespace WelneLix
{
    public partial class MainWindow
    {
        /// <summary>
        /// What a node scan works on: the window and the path of the mbox file behind the node.
        /// </summary>
        private sealed class NodeScanArguments
        {
            public MainWindow Window;
            public string FilePath;
        }

        /// <summary>
        /// Runs the full label scan of the file named by Arguments into Node, on the thread that starts it.
        /// </summary>
        private sealed class NodeScanner
        {
            public NodeScanArguments Arguments;
            public TreeNode Node;

            public void ScanIntoNode()
            {
                Arguments.Window.ScanMboxFile(Node, Arguments.FilePath, false);
            }
        }
    }
}
