using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace WelneLix
{
    public partial class MainWindow : Form
    {
        public MainWindow()
        {
            InitializeComponent();
            ConvertStart(currentStep);
            Shown += (sender, e) => RestackChildren(this);
            // Mono answers InvokeRequired from a control's own handle only, and the workers hand their UI work over
            // through sourceFolderOption, which is hidden on most pages: its handle is made once the options panel
            // shows (made while the panel is hidden, Mono leaves its window unviewable).
            optionsPanel.VisibleChanged += (sender, e) => { if (optionsPanel.Visible) sourceFolderOption.Handle.ToString(); };
        }

        /// <summary>
        /// Mono stacks the native windows of a container in the order they were created; bringing each child to the
        /// front from the bottom of the z-order up gives them the stacking their order in Controls says.
        /// </summary>
        private static void RestackChildren(Control parent)
        {
            for (int i = parent.Controls.Count - 1; i >= 0; i--)
                parent.Controls[parent.Controls.Count - 1].BringToFront();
            foreach (Control child in parent.Controls)
                RestackChildren(child);
        }

        /// <summary>
        /// Shows the wizard page of the given step: 1 welcome text, 2 source choice, 3 scanned
        /// tree, 4 options. Back is offered from step 2 on.
        /// </summary>
        private void ConvertStart(int step)
        {
            infoTextBox.Visible = step == 1;
            sourcePanel.Visible = step >= 2;

            sourceHintLabel.Visible = step == 2;
            browseFolderButton.Visible = step == 2;
            orLabel.Visible = step == 2;
            browseFilesButton.Visible = step == 2;
            sourcePathBox.Visible = step == 2;

            sourceTreeView.Visible = step == 3;
            optionsPanel.Visible = step >= 4;

            backButton.Enabled = step > 1;
        }

        /// <summary>
        /// Starts from an empty source tree.
        /// </summary>
        private void InitializeSourceTree()
        {
            sourceTreeView.Nodes.Clear();
        }

        /// <summary>
        /// Scan worker: the source folder becomes the root's child and the store files below it
        /// are added to the tree. The loading placeholder goes once the scan is over; when single
        /// files were picked, only their stores stay.
        /// </summary>
        private void OnScanWork(object sender, DoWorkEventArgs e)
        {
            CreateDesktopRootNodeLocal();
            TreeNode sourceNode = rootNode.Nodes[0];
            TreeNode placeholder = sourceNode.Nodes[0];
            ScanDirectoryForStoreFiles(strSourceDirectory, sourceNode);
            sourceTreeView.Invoke(new MethodInvoker(() =>
            {
                placeholder.Remove();
                if (ignoreFolderFilter)
                {
                    HashSet<string> picked = new HashSet<string>(sourcePaths.Select(Path.GetFileNameWithoutExtension), StringComparer.OrdinalIgnoreCase);
                    foreach (TreeNode node in sourceNode.Nodes.Cast<TreeNode>().Where(n => !picked.Contains(n.Text)).ToList())
                    {
                        node.Remove();
                    }
                }
            }));
            ResetControlState();
        }

        /// <summary>
        /// Picking single files takes their folder as the source and keeps the files.
        /// </summary>
        private void OnBrowseFilesClick(object sender, EventArgs e)
        {
            if (filesDialog.ShowDialog() == DialogResult.OK)
            {
                sourcePaths.Clear();
                sourcePaths.AddRange(filesDialog.FileNames);
                sourcePathBox.Text = Path.GetDirectoryName(filesDialog.FileName);
                ignoreFolderFilter = true;
                strSourceDirectory = sourcePathBox.Text;
            }
        }

        /// <summary>
        /// The Stop button of the scan group stops the running scan.
        /// </summary>
        private void OnOptionsButtonClick(object sender, EventArgs e)
        {
            scanStopRequested = true;
        }

        /// <summary>
        /// The split option (AppendSuffixCheckBox with its size list) belongs to the PST per file
        /// row and is shown with it; hidden, it is off, since ConvertToPst reads it unshown too.
        /// </summary>
        private void OnCreatePstPerFileChanged(object sender, EventArgs e)
        {
            AppendSuffixCheckBox.Visible = CreatePstPerFileCheckBox.Checked;
            suffixComboBox.Visible = CreatePstPerFileCheckBox.Checked;
            if (!CreatePstPerFileCheckBox.Checked) AppendSuffixCheckBox.Checked = false;
        }

        /// <summary>
        /// The size list is only used while splitting is ticked.
        /// </summary>
        private void OnAppendSuffixChanged(object sender, EventArgs e)
        {
            suffixComboBox.Enabled = AppendSuffixCheckBox.Checked;
        }

        /// <summary>
        /// Keeps the split size (0: 2 GB, 1: 5 GB, 2: 10 GB) for CheckPstSize.
        /// </summary>
        private void OnSuffixTypeChanged(object sender, EventArgs e)
        {
            PstSizeLimitIndex = suffixComboBox.SelectedIndex;
        }

        /// <summary>
        /// The folder-name preset list is only used while the names are translated.
        /// </summary>
        private void OnSanitizeNamesChanged(object sender, EventArgs e)
        {
            fileNamingComboBox.Enabled = sanitizeNamesCheck.Checked;
        }
    }
}
