using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using App.Strings;

namespace WelneLix
{
	public partial class MainWindow : Form
	{
        private TabControl tbctlRight;

        private void BtnNext_Click(object sender, EventArgs e)
        {
            // Every check runs before vn++ at the bottom of this method. Returning early therefore
            // leaves the wizard on its current step.
            if ((vn + 1) == 3 && xv.Text.Length == 0)
            {
                tbctlRight.SelectedTab.Text = StringTable.msgFileSelection();
                string strText = StringTable.errFileSelection();
                MessageBoxButtons msgButton = MessageBoxButtons.OK;
                MessageBox.Show(strText, vm, msgButton, MessageBoxIcon.Warning);

            }
            else
            {

                if ((vn + 1) == 4)
                {
                    // sq is paused while the message box is open and resumed before returning. The
                    // step does not advance while it is alive.
                    if (sq != null && sq.IsAlive)
                    {
                        sq.Suspend();
                        string strText = StringTable.errSearchRunning();
                        MessageBoxButtons msgButton = MessageBoxButtons.OK;
                        MessageBox.Show(strText, vm, msgButton, MessageBoxIcon.Error);
                        sq.Resume();
                        return;
                    }

                    we.Enabled = false;
                    List<TreeNode> ListSelectedNode = new List<TreeNode>();
                    List<string> checkedPaths = TreeCheckedNodesPaths(xw.Nodes, ref ListSelectedNode);
                    we.Enabled = true;

                    if (checkedPaths.Count == 0)
                    {
                        string strText = StringTable.errNofolderSelected();
                        MessageBoxButtons msgButton = MessageBoxButtons.OK;
                        MessageBox.Show(strText, vm, msgButton, MessageBoxIcon.Warning);
                        return;
                    }

                    // All three lists are rebuilt from the current tree checks. Earlier selections
                    // do not carry over when this step is run again.
                    srcMboxFiles.Clear();
                    srchItemDB.Clear();
                    su.Clear();

                    strSourceDirectory = xv.Text;
                    ListSelectedPath = checkedPaths;
                    for (int i = 0; i < ListSelectedPath.Count; i++)
                    {
                        string fpath = ListSelectedPath[i];
                        bool foundResult = true;
                        bool pstFileFound = false;
                        // Walks fpath up one backslash segment at a time until a match. With sn
                        // true, the first test passes at once, so every checked path is kept
                        // unchanged. Otherwise, for D:\data\box\Inbox\Sent, the tests run on
                        // D:\data\box\Inbox\Sent, then D:\data\box\Inbox, then D:\data\box, and
                        // stop at the first that exists as a file.
                        while (foundResult)
                        {

                            if (System.IO.File.Exists(fpath) || sn)
                            {
                                pstFileFound = true;
                                break;
                            }

                            else if (fpath.IndexOf(StringTable.pstExtension(), 0, StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                pstFileFound = true;
                                break;
                            }


                            int ithIndex = fpath.LastIndexOf('\\');
                            // No backslash is left to strip, so nothing matched and this selection
                            // is dropped without a message.
                            if (ithIndex == -1)
                            {
                                foundResult = false;
                                break;
                            }
                            fpath = fpath.Substring(0, ithIndex);
                        }

                        if (pstFileFound)
                        {

                            bool bAlreadyThere = false;
                            for (int j = 0; j < srcMboxFiles.Count; j++)
                            {
                                // The duplicate check is exact and case-sensitive. Two checked
                                // items that walk up to the same file therefore produce a single
                                // entry.
                                if (fpath == srcMboxFiles[j].ToString())
                                {
                                    bAlreadyThere = true;
                                    break;
                                }
                            }

                            if (!bAlreadyThere)
                            {
                                srcMboxFiles.Add(fpath);
                                // srchItemDB is only added to together with srcMboxFiles, so both
                                // stay the same length and in the same order. ListSelectedNode[i]
                                // lines up with ListSelectedPath[i] because TreeCheckedNodesPaths
                                // fills both lists in step.
                                srchItemDB.Add(ListSelectedNode[i]);
                            }

                            // An exception here skips only the top-folder entry for this path. The
                            // file has already been recorded above.
                            try
                            {
                                if (fpath != strSourceDirectory)
                                {
                                    // Removes the source-folder prefix, then keeps the text before
                                    // the next backslash. For example, a remainder of
                                    // Team\Archive\a.pst gives Team. A file directly under the
                                    // source folder has no backslash left and adds nothing to su.
                                    fpath = fpath.Replace(strSourceDirectory + StringTable.strSlash(), StringTable.strempty());
                                    string topFolder = string.Empty;
                                    int slashIndex = fpath.IndexOf('\\');
                                    if (slashIndex != -1)
                                    {
                                        topFolder = fpath.Substring(0, slashIndex);
                                        bAlreadyThere = false;
                                        for (int k = 0; k < su.Count; k++)
                                        {
                                            // su keeps each top folder once, compared without
                                            // regard to case.
                                            if (string.Equals(topFolder, su[k], StringComparison.OrdinalIgnoreCase))
                                            {
                                                bAlreadyThere = true;
                                                break;
                                            }
                                        }

                                        if (!bAlreadyThere && topFolder.Length > 0)
                                        {
                                            su.Add(topFolder);
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }

                }
                else if ((vn + 1) >= 5)
                {
                    try
                    {
                        // While the button shows the stop text, a click only asks for confirmation
                        // and records the answer in vb. vc is paused during the question and
                        // nothing new is started.
                        if (we.Text == StringTable.btnStop())
                        {
                            if (vc != null) vc.Suspend();
                            string strText = StringTable.msgConfirmStop();
                            MessageBoxButtons msgButton = MessageBoxButtons.YesNo;
                            DialogResult drResult = MessageBox.Show(strText, vm, msgButton, MessageBoxIcon.Question);
                            if (drResult == DialogResult.Yes)
                                vb = true;
                            else
                                vb = false;
                            if (vc != null) vc.Resume();
                            return;
                        }
                        ux = strSourceDirectory;

                        // The progress maximum is set before the empty check, so it becomes 0 when
                        // no file was collected.
                        xs.Maximum = srcMboxFiles.Count;
                        if (srcMboxFiles.Count == 0)
                        {
                            string strText = StringTable.errNofileSelected();
                            MessageBoxButtons msgButton = MessageBoxButtons.OK;
                            MessageBox.Show(strText, vm, msgButton, MessageBoxIcon.Warning);
                            return;
                        }

                        // rj keeps the default name unless both zs and zx are checked, in which
                        // case zw.Text is used instead.
                        rj = StringTable.defMailboxName();
                        // The option checks run in a fixed order. Only the first empty field is
                        // reported, and nothing else in the step runs.
                        if (zs.Checked)
                        {
                            if (aao.Checked)
                            {
                                if (aam.Text.Length == 0)
                                {
                                    string strText = StringTable.errOptionPath1();
                                    MessageBoxButtons msgButton = MessageBoxButtons.OK;
                                    MessageBox.Show(strText, vm, msgButton, MessageBoxIcon.Warning);
                                    return;
                                }
                            }
                            if (aag.Checked)
                            {
                                if (aai.Text.Length == 0)
                                {
                                    string strText = StringTable.errOptionPath2();
                                    MessageBoxButtons msgButton = MessageBoxButtons.OK;
                                    MessageBox.Show(strText, vm, msgButton, MessageBoxIcon.Warning);
                                    return;
                                }
                            }
                            if (aap.Checked)
                            {
                                if (aak.Text.Length == 0)
                                {
                                    string strText = StringTable.errOptionPath3();
                                    MessageBoxButtons msgButton = MessageBoxButtons.OK;
                                    MessageBox.Show(strText, vm, msgButton, MessageBoxIcon.Warning);
                                    return;
                                }
                            }
                            if (aae.Checked)
                            {
                                if (aad.Text.Length == 0)
                                {
                                    string strText = StringTable.errOptionPath4();
                                    MessageBoxButtons msgButton = MessageBoxButtons.OK;
                                    MessageBox.Show(strText, vm, msgButton, MessageBoxIcon.Warning);
                                    return;
                                }
                            }
                            if (aaa.Checked)
                            {
                                if (zz.Text.Length == 0)
                                {
                                    string strText = StringTable.errOptionPath5();
                                    MessageBoxButtons msgButton = MessageBoxButtons.OK;
                                    MessageBox.Show(strText, vm, msgButton, MessageBoxIcon.Warning);
                                    return;
                                }
                            }
                            if (zx.Checked)
                            {

                                if (zw.Text.Length == 0)
                                {
                                    string strText = StringTable.errMailboxName();
                                    MessageBoxButtons msgButton = MessageBoxButtons.OK;
                                    MessageBox.Show(strText, vm, msgButton, MessageBoxIcon.Warning);
                                    return;
                                }

                                rj = zw.Text;
                            }
                        }

                        // A failure while logging is swallowed so that it cannot stop the export
                        // from starting.
                        try
                        {
                            string strPath_story = rl + StringTable.sampleLogFile();

                            // Two blank lines go before the header only when the log file already
                            // exists, which keeps sessions apart in one file.
                            if (File.Exists(strPath_story))
                            {
                                this.AppendLogEntry(StringTable.strempty());
                                this.AppendLogEntry(StringTable.strempty());
                            }

                            string nowDt = System.DateTime.Now.ToString(StringTable.strDateTimeFormat());
                            string sessionLog = StringTable.logStartBrowser() + nowDt;
                            this.AppendLogEntry(StringTable.logSeparator());
                            this.AppendLogEntry(sessionLog);
                            this.AppendLogEntry(StringTable.logSeparator());


                            // Only uz values 0 to 34 write a type line; any other value writes
                            // none.
                            if (uz == 0) this.AppendLogEntry(StringTable.msgExportType0());
                            else if (uz == 1) this.AppendLogEntry(StringTable.msgExportType1());
                            else if (uz == 2) this.AppendLogEntry(StringTable.msgExportType2());
                            else if (uz == 3) this.AppendLogEntry(StringTable.msgExportType3());
                            else if (uz == 4) this.AppendLogEntry(StringTable.msgExportType4());
                            else if (uz == 5) this.AppendLogEntry(StringTable.msgExportType5());
                            else if (uz == 6) this.AppendLogEntry(StringTable.msgExportType6());
                            else if (uz == 7) this.AppendLogEntry(StringTable.msgExportType7());
                            else if (uz == 8) this.AppendLogEntry(StringTable.msgExportType8());
                            else if (uz == 9) this.AppendLogEntry(StringTable.msgExportType9());
                            else if (uz == 10) this.AppendLogEntry(StringTable.msgExportType10());
                            else if (uz == 11) this.AppendLogEntry(StringTable.msgExportType11());
                            else if (uz == 12) this.AppendLogEntry(StringTable.msgExportType12());
                            else if (uz == 13) this.AppendLogEntry(StringTable.msgExportType13());
                            else if (uz == 14) this.AppendLogEntry(StringTable.msgExportType14());
                            else if (uz == 15) this.AppendLogEntry(StringTable.msgExportType15());
                            else if (uz == 16) this.AppendLogEntry(StringTable.msgExportType16());
                            else if (uz == 17) this.AppendLogEntry(StringTable.msgExportType17());
                            else if (uz == 18) this.AppendLogEntry(StringTable.msgExportType18());
                            else if (uz == 19) this.AppendLogEntry(StringTable.msgExportType19());
                            else if (uz == 20) this.AppendLogEntry(StringTable.msgExportType20());
                            else if (uz == 21) this.AppendLogEntry(StringTable.msgExportType21());
                            else if (uz == 22) this.AppendLogEntry(StringTable.msgExportType22());
                            else if (uz == 23) this.AppendLogEntry(StringTable.msgExportType23());
                            else if (uz == 24) this.AppendLogEntry(StringTable.msgExportType24());
                            else if (uz == 25) this.AppendLogEntry(StringTable.msgExportType25());
                            else if (uz == 26) this.AppendLogEntry(StringTable.msgExportType26());
                            else if (uz == 27) this.AppendLogEntry(StringTable.msgExportType27());
                            else if (uz == 28) this.AppendLogEntry(StringTable.msgExportType28());
                            else if (uz == 29) this.AppendLogEntry(StringTable.msgExportType29());
                            else if (uz == 30) this.AppendLogEntry(StringTable.msgExportType30());
                            else if (uz == 31) this.AppendLogEntry(StringTable.msgExportType31());
                            else if (uz == 32) this.AppendLogEntry(StringTable.msgExportType32());
                            else if (uz == 33) this.AppendLogEntry(StringTable.msgExportType33());
                            else if (uz == 34) this.AppendLogEntry(StringTable.msgExportType34());

                        }
                        catch
                        {
                        }

                        ReportStatusMessage(-1);

                        string NowDate = System.DateTime.Now.ToString(StringTable.strDateTimeFormat());

                        sl = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                        // A time stamp is added only for the default name, so repeated default
                        // runs get separate desktop paths.
                        if (rj != StringTable.defMailboxName())
                            sl = sl + StringTable.strSlash() + rj;
                        else
                            sl = sl + StringTable.strSlash() + rj + StringTable.strExportSeparator() + NowDate;

                        // Types 22 to 34 run on the background worker xe instead of a thread. Here
                        // xq.Text is overwritten with the current time, so the folder-path check
                        // below does not apply to them.
                        if (uz == 22 ||
                        uz == 23 ||
                        uz == 24 ||
                        uz == 25 ||
                        uz == 26 ||
                        uz == 27 ||
                        uz == 28 ||
                        uz == 29 ||
                        uz == 30 ||
                        uz == 31 ||
                        uz == 32 ||
                        uz == 33 || uz == 34)
                        {
                            string formatdt = System.DateTime.Now.ToString(StringTable.strDateTimeFormat());
                            xq.Text = formatdt;
                            we.Text = StringTable.btnStop();
                            xj.Enabled = false;
                            xl.Enabled = false;
                            this.Client = null;

                            try
                            {
                                xj.Text = xj.Text.Trim();
                                xl.Text = xl.Text.Trim();
                            }
                            catch
                            {
                            }

                            xe.RunWorkerAsync();
                        }
                        else
                        {
                            // Every other type needs a non-blank xq.Text. A va that matches
                            // neither mode starts nothing.
                            if (xq.Text.Trim() != string.Empty)
                            {
                                if (va == StringTable.strExportModeStandard())
                                {
                                    DirectoryInfo di;
                                    // Type 18 is excluded because it builds its own output folder
                                    // under uj further down.
                                    if (!Directory.Exists(xq.Text) && uz != 18)
                                    {
                                        di = Directory.CreateDirectory(xq.Text);
                                    }

                                    if (uz == 2 || uz == 3)
                                    {
                                        vc = new Thread(ExportFormat2);
                                    }
                                    else if (uz == 1)
                                    {
                                        vc = new Thread(ExportFormat1);
                                    }
                                    else if (uz == 4)
                                    {
                                        vc = new Thread(ExportFormat20);
                                    }
                                    else if (uz == 5)
                                    {
                                        vc = new Thread(ExportToSubfolders);
                                    }
                                    else if (uz == 6 || uz == 7)
                                    {
                                        vc = new Thread(ExportFlat);
                                    }
                                    else if (uz == 8)
                                    {
                                        vc = new Thread(ExportFormat6);
                                    }
                                    else if (uz == 9)
                                    {
                                        vc = new Thread(ExportFormat7);
                                    }
                                    else if (uz == 10)
                                    {
                                        vc = new Thread(ExportFormat8);
                                    }

                                    // This second chain covers types 11 to 21. Its values do not
                                    // overlap the first chain, so at most one assignment to vc is
                                    // made.
                                    if (uz == 11)
                                    {
                                        vc = new Thread(ExportFormat2);
                                    }
                                    else if (uz == 12)
                                    {
                                        vc = new Thread(ExportFormat18);
                                    }
                                    else if (uz == 13)
                                    {
                                        vc = new Thread(ExportFormat19);
                                    }
                                    else if (uz == 14)
                                    {
                                        vc = new Thread(ExportFormat5);
                                    }
                                    else if (uz == 16)
                                    {
                                        string formatdt = System.DateTime.Now.ToString(StringTable.strDateFormat());
                                        // uk is built from xq.Text before the suffix is added on
                                        // the next line. Swapping the two lines would change uk.
                                        uk = xq.Text;
                                        uk = uk + StringTable.strSlash() + formatdt + StringTable.strAttachmentFolder();
                                        xq.Text = xq.Text + StringTable.strAttachmentSuffix();
                                        di = Directory.CreateDirectory(xq.Text);
                                        vc = new Thread(ExportToTarGz);
                                    }
                                    else if (uz == 17)
                                    {
                                        vc = new Thread(ExportFormat16);
                                    }
                                    else if (uz == 18 || uz == 19)
                                    {
                                        xg.Enabled = false;
                                        xg.Visible = false;
                                        xh.Visible = false;
                                        // A failure to create uj is ignored; the later file and
                                        // folder creation then reports through the outer catch.
                                        if (!Directory.Exists(uj))
                                        {
                                            try
                                            {
                                                Directory.CreateDirectory(uj);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        // The file created below and the folder made after it
                                        // share one time stamp, so their names match except for
                                        // the msgEXPORT ending.
                                        String nowDt = System.DateTime.Now.ToString(StringTable.strDateTimeFormat());

                                        if (rj != StringTable.defMailboxName())
                                            uh = uj + StringTable.strSlash() + rj;
                                        else
                                            uh = uj + StringTable.strSlash() + rj + StringTable.strExportSeparator() + nowDt;

                                        System.IO.File.Create(uh);

                                        // uh first names a file and is then reused as the export
                                        // folder path. That path also becomes the new xq.Text.
                                        if (rj != StringTable.defMailboxName()) uh = uj + StringTable.strSlash() + rj + StringTable.msgEXPORT(); else uh = uj + StringTable.strSlash() + rj + StringTable.strExportSeparator() + nowDt + StringTable.msgEXPORT();
                                        System.IO.Directory.CreateDirectory(uh);
                                        xq.Text = uh;


                                        vc = new Thread(ExportToMboxWriter);
                                    }
                                    else if (uz == 20)
                                    {
                                        vc = new Thread(ExportToZip);
                                    }
                                    else if (uz == 21)
                                    {
                                        vc = new Thread(ExportAndMove);
                                    }

                                    if (vc != null)
                                    {
                                        we.Text = StringTable.btnStop();
                                        xm.Enabled = false;
                                        xg.Enabled = false;
                                        xp.Enabled = false;
                                        zp.Enabled = false;
                                    }
                                    vc.Start();
                                }
                                else if (va == StringTable.strExportModeAlternate())
                                {
                                    if (uz == 0)
                                        vc = new Thread(ConvertToPst);
                                    else if (uz == 15)
                                        vc = new Thread(ConvertNotesDatabases);

                                    if (vc != null)
                                    {
                                        we.Text = StringTable.btnStop();
                                        xg.Enabled = false;
                                        xp.Enabled = false;
                                    }
                                    vc.Start();
                                }
                            }
                            else
                            {
                                string strText = StringTable.errFolderPath();
                                MessageBoxButtons msgButton = MessageBoxButtons.OK;
                                MessageBox.Show(strText, vm, msgButton, MessageBoxIcon.Warning);
                                ResetControlState();
                            }
                        }

                    }
                    catch (System.Exception e2)
                    {
                        MessageBox.Show(e2.ToString());
                    }

                    return;
                }
                vn++;
                this.ConvertStart(vn);
                // On reaching step 3, sn is set and both trees and su are cleared before ye starts
                // filling them again. Because sn is now true, the walk-up loop above accepts every
                // checked path as it stands.
                if ((vn) == 3)
                {
                    sn = true;
                    vh = false;
                    if (vf != null) vf.Nodes.Clear();
                    if (xw != null) xw.Nodes.Clear();
                    su.Clear();
                    zk.Visible = true;
                    zl.Visible = true;
                    ye.RunWorkerAsync();
                }

            }
        }

        /// <summary>
        /// Going back is offered only while vc is null. Once a thread has been assigned, even a
        /// finished one, this warns instead.
        /// </summary>
        private void cmdS3Browse_Click(object sender, System.EventArgs e)
        {
            if (vc != null)
            {
                if (vc != null)
                {
                    if (vc.IsAlive)
                        vc.Suspend();
                }
                string strText = StringTable.errMBPath();
                MessageBoxButtons msgButton = MessageBoxButtons.OK;
                MessageBox.Show(strText, vm, msgButton, MessageBoxIcon.Warning);

                if (vc != null)
                {
                    if (vc.IsAlive)
                        vc.Resume();
                }
            }
            else
            {
                string strText = StringTable.msgConfirmCancel();
                MessageBoxButtons msgButton = MessageBoxButtons.YesNo;
                DialogResult drResult = MessageBox.Show(strText, vm, msgButton, MessageBoxIcon.Question);
                if (drResult == DialogResult.Yes)
                {
                    // The step goes back one only after the user confirms.
                    vn--;
                    this.ConvertStart(vn);
                }
            }
        }

        /// <summary>
        /// Builds a machine-name root with one child for the source path. The placeholder child
        /// makes the node show an expand marker before its contents are loaded.
        /// </summary>
        void CreateDesktopRootNodeLocal()
        {
            vf = new TreeNode(System.Environment.MachineName, 0, 0);
            TreeNode prepathNode = new TreeNode(xv.Text, 2, 2);
            prepathNode.Tag = xv.Text;
            prepathNode.Text = xv.Text;

            prepathNode.Nodes.Add(StringTable.strLoading());
            vf.Nodes.Add(prepathNode);
            // Invoke runs AddAndExpandRootNode on the form's UI thread, so this method can be
            // called from a worker thread.
            this.Invoke(new MethodInvoker(AddAndExpandRootNode));
        }

        /// <summary>
        /// Walks the whole tree depth first, including the children of checked nodes. Each
        /// collected path is added to paths and its node to ListSelectedNode at the same time, so
        /// the two lists stay index-aligned.
        /// </summary>
        private List<String> TreeCheckedNodesPaths(System.Windows.Forms.TreeNodeCollection nodes, ref List<TreeNode> ListSelectedNode)
        {
            List<String> paths = new List<String>();
            if ((nodes != null))
            {
                foreach (TreeNode node in nodes)
                {
                    if (node.Checked)
                    {
                        // attr stays 0 unless FullPath is an existing directory. Files and paths
                        // that do not exist on disk are therefore both collected.
                        System.IO.FileAttributes attr = (FileAttributes)0;
                        if (System.IO.Directory.Exists(node.FullPath))
                            attr = System.IO.File.GetAttributes(node.FullPath);

                        if (!(((attr & FileAttributes.Directory) == FileAttributes.Directory)))
                        {


                            string destpath = System.Environment.MachineName + StringTable.strSlash();
                            // Replace removes every occurrence of the machine-name prefix, not
                            // only the leading one.
                            string strPath = node.FullPath.Replace(destpath, StringTable.strempty());
                            // The suffix is added only when sn is set, tx is not, and the path
                            // contains StringTable.pst_extension().
                            if (sn && strPath.IndexOf(StringTable.pst_extension(), 0, StringComparison.OrdinalIgnoreCase) != -1 && !tx)
                            {
                                paths.Add(strPath + StringTable.pst_suffix());
                            }
                            else
                            {
                                paths.Add(strPath);
                            }
                            ListSelectedNode.Add(node);
                        }
                    }
                    paths.AddRange(TreeCheckedNodesPaths(node.Nodes, ref ListSelectedNode));
                }
            }
            return paths;
        }
        private void TreeView1_Click(object sender, System.EventArgs e)
        {
            // The help target is handed to the shell, which opens it with its default handler.
            System.Diagnostics.ProcessStartInfo sinfo = new System.Diagnostics.ProcessStartInfo(StringTable.strHelpLink());
            System.Diagnostics.Process.Start(sinfo);
        }

        /// <summary>
        /// Builds a fresh, empty temp folder whose name carries the current time. An existing
        /// folder with the same name is deleted with its contents first.
        /// </summary>
        private void GetLocalTempPath(object sender, EventArgs e)
        {
            rh = Path.GetTempPath();
            try
            {
                string nowDt = DateTime.Now.ToString(StringTable.strDateTimeFormat());
                rh = rh + StringTable.PSTConvertorTempMount() + StringTable.strExportSeparator() + nowDt;

                try
                {
                    if (!Directory.Exists(rh))
                        Directory.CreateDirectory(rh);
                    else
                    {
                        // The delete is recursive, so anything already in that folder is lost.
                        Directory.Delete(rh, true);
                        Directory.CreateDirectory(rh);
                    }
                }
                catch
                {
                }

                // The trailing separator lets callers append file names to rh directly.
                rh += StringTable.strSlash();
            }
            catch
            {
            }

            // These calls run even when the temp folder could not be set up.
            InitializeSourceTree();
            InitializeLicenses();
            BypassCertificateError();
        }

        protected override void Dispose(bool disposing)
        {
            // aau is released only on an explicit dispose, not from a finalizer.
            if (disposing && aau != null)
            {
                aau.Dispose();
            }
            base.Dispose(disposing);
        }


        private void btnSourcePath_Click(object sender, EventArgs e)
        {

        }
        public static void BypassCertificateError()
        {
            // The callback is added again on every call. It accepts a server certificate only when
            // no SSL policy errors are reported.
            ServicePointManager.ServerCertificateValidationCallback += delegate(
            Object obj, X509Certificate certificate, X509Chain chain,
            SslPolicyErrors errors)
            {
                return errors == SslPolicyErrors.None;
            };
        }
    }
}
