/*
 * Runs a step-by-step conversion wizard in a Windows Forms window. OnNextClicked and OnBackClicked
 * move currentStep forward or back and call ConvertStart for each new step. Reaching step 3 starts
 * scanWorker to fill the source tree. Advancing to step 4 turns the checked tree nodes, through
 * TreeCheckedNodesPaths, into srcMboxFiles, srchItemDB and FolderNames. From step 5 onward a click
 * checks the filter options, writes a session header to the log, and starts one export routine
 * chosen by conversionMode, on workerThread or on exchangeWorker. While an export runs, the same
 * button instead asks whether to stop it.
 */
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
        /// <summary>
        /// Handles the Next button. Each test reads currentStep + 1, the step being entered. Step 3
        /// needs a source path. Step 4 builds the source list and then advances. Step 5 and above
        /// never advance: they start or stop an export and return.
        /// </summary>
        private void OnNextClicked(object sender, EventArgs e)
        {
            // Every check runs before currentStep++ at the bottom of this method. Returning early therefore
            // leaves the wizard on its current step.
            if ((currentStep + 1) == 3 && sourcePathBox.Text.Length == 0)
            {
                // The tab caption changes and a warning is shown. The rest of the method sits in
                // the else branch, so nothing else runs and the step stays put.
                mainTabs.SelectedTab.Text = StringTable.msgFileSelection();
                string strText = StringTable.errFileSelection();
                MessageBoxButtons msgButton = MessageBoxButtons.OK;
                MessageBox.Show(strText, MessageBoxTitle, msgButton, MessageBoxIcon.Warning);

            }
            else
            {

                // Step 4 collects the checked sources. Once it has collected them, control falls
                // through to the currentStep++ near the end of the method.
                if ((currentStep + 1) == 4)
                {
                    // processingThread is paused while the message box is open and resumed before returning. The
                    // step does not advance while it is alive.
                    if (processingThread != null && processingThread.IsAlive)
                    {
                        processingThread.Suspend();
                        string strText = StringTable.errSearchRunning();
                        MessageBoxButtons msgButton = MessageBoxButtons.OK;
                        MessageBox.Show(strText, MessageBoxTitle, msgButton, MessageBoxIcon.Error);
                        processingThread.Resume();
                        return;
                    }

                    // ListSelectedNode is filled alongside checkedPaths. Each path that
                    // TreeCheckedNodesPaths adds has its node appended at the same moment, so
                    // index i in one list matches index i in the other. The loop below relies on
                    // that pairing.
                    actionButton.Enabled = false;
                    List<TreeNode> ListSelectedNode = new List<TreeNode>();
                    List<string> checkedPaths = TreeCheckedNodesPaths(sourceTreeView.Nodes, ref ListSelectedNode);
                    actionButton.Enabled = true;

                    // With nothing checked, the click ends here. srcMboxFiles and the other lists
                    // keep whatever an earlier pass left in them, because they are cleared only
                    // after this test.
                    if (checkedPaths.Count == 0)
                    {
                        string strText = StringTable.errNofolderSelected();
                        MessageBoxButtons msgButton = MessageBoxButtons.OK;
                        MessageBox.Show(strText, MessageBoxTitle, msgButton, MessageBoxIcon.Warning);
                        return;
                    }

                    // The three lists are rebuilt from scratch on each pass through step 4. Going
                    // back and forward again therefore replaces their contents rather than adding
                    // to them.
                    srcMboxFiles.Clear();
                    srchItemDB.Clear();
                    FolderNames.Clear();

                    // strSourceDirectory is fixed here. It is later used as inputFilePath and as
                    // the prefix stripped from each path when finding its top folder.
                    strSourceDirectory = sourcePathBox.Text;
                    ListSelectedPath = checkedPaths;
                    for (int i = 0; i < ListSelectedPath.Count; i++)
                    {
                        // fpath starts as the i-th checked path and may be shortened by the loop
                        // below. i also indexes ListSelectedNode.
                        string fpath = ListSelectedPath[i];
                        bool foundResult = true;
                        bool pstFileFound = false;
                        // Walks fpath up one backslash segment at a time until a match. With IncludeAllFiles
                        // true, the first test passes at once, so every checked path is kept
                        // unchanged. Otherwise, for D:\data\box\Inbox\Sent, the tests run on
                        // D:\data\box\Inbox\Sent, then D:\data\box\Inbox, then D:\data\box, and
                        // stop at the first that exists as a file.
                        while (foundResult)
                        {

                            if (System.IO.File.Exists(fpath) || IncludeAllFiles)
                            {
                                pstFileFound = true;
                                break;
                            }

                            else if (fpath.IndexOf(StringTable.pstExtension(), 0, StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                // A path that contains StringTable.pstExtension() anywhere,
                                // matched without regard to case, is accepted as it stands,
                                // without testing that it exists.
                                pstFileFound = true;
                                break;
                            }


                            // Once no backslash is left, the entry is dropped. foundResult ends
                            // the loop and pstFileFound stays false, so nothing is recorded for
                            // this checked path.
                            int ithIndex = fpath.LastIndexOf('\\');
                            if (ithIndex == -1)
                            {
                                foundResult = false;
                                break;
                            }
                            fpath = fpath.Substring(0, ithIndex);
                        }

                        if (pstFileFound)
                        {

                            // srcMboxFiles holds each accepted path once. The comparison uses
                            // string ==, so paths differing only in case count as different. A
                            // duplicate adds neither a path nor a node, which keeps the two lists
                            // the same length.
                            bool bAlreadyThere = false;
                            for (int j = 0; j < srcMboxFiles.Count; j++)
                            {
                                if (fpath == srcMboxFiles[j].ToString())
                                {
                                    bAlreadyThere = true;
                                    break;
                                }
                            }

                            if (!bAlreadyThere)
                            {
                                srcMboxFiles.Add(fpath);
                                // srchItemDB takes the node at the original checked index i. This
                                // keeps srcMboxFiles[n] and srchItemDB[n] describing the same
                                // source even when duplicates are skipped.
                                srchItemDB.Add(ListSelectedNode[i]);
                            }

                            // Any exception while deriving the top folder is swallowed. That entry
                            // then simply adds nothing to FolderNames, and the loop goes on with
                            // the next path.
                            try
                            {
                                // The source folder itself never contributes a folder name.
                                if (fpath != strSourceDirectory)
                                {
                                    // Removes the source-folder prefix, then keeps the text before
                                    // the next backslash. For example, a remainder of
                                    // Team\Archive\a.pst gives Team. A file directly under the
                                    // source folder has no backslash left and adds nothing to FolderNames.
                                    fpath = fpath.Replace(strSourceDirectory + StringTable.strSlash(), StringTable.strempty());
                                    string topFolder = string.Empty;
                                    int slashIndex = fpath.IndexOf('\\');
                                    if (slashIndex != -1)
                                    {
                                        topFolder = fpath.Substring(0, slashIndex);
                                        bAlreadyThere = false;
                                        for (int k = 0; k < FolderNames.Count; k++)
                                        {
                                            // FolderNames keeps each top folder once, compared without
                                            // regard to case.
                                            if (string.Equals(topFolder, FolderNames[k], StringComparison.OrdinalIgnoreCase))
                                            {
                                                bAlreadyThere = true;
                                                break;
                                            }
                                        }

                                        // An empty first segment is not added. This happens, for
                                        // example, when the remainder still begins with a
                                        // backslash because the prefix did not match.
                                        if (!bAlreadyThere && topFolder.Length > 0)
                                        {
                                            FolderNames.Add(topFolder);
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
                else if ((currentStep + 1) >= 5)
                {
                    // Any exception thrown from validation, logging, folder creation or thread
                    // start is shown in full in a message box. The step does not change in any
                    // case, because the block ends with return.
                    try
                    {
                        // While the button shows the stop text, a click only asks for confirmation
                        // and records the answer in cancelRequested. workerThread is paused during the question and
                        // nothing new is started.
                        if (actionButton.Text == StringTable.btnStop())
                        {
                            if (workerThread != null) workerThread.Suspend();
                            string strText = StringTable.msgConfirmStop();
                            MessageBoxButtons msgButton = MessageBoxButtons.YesNo;
                            DialogResult drResult = MessageBox.Show(strText, MessageBoxTitle, msgButton, MessageBoxIcon.Question);
                            if (drResult == DialogResult.Yes)
                                cancelRequested = true;
                            else
                                cancelRequested = false;
                            if (workerThread != null) workerThread.Resume();
                            return;
                        }
                        // inputFilePath takes the source folder fixed when step 4 was entered.
                        inputFilePath = strSourceDirectory;

                        // The progress bar gets one unit per distinct source in srcMboxFiles.
                        // Three accepted paths, for example, give a Maximum of 3.
                        progressBar.Maximum = srcMboxFiles.Count;
                        if (srcMboxFiles.Count == 0)
                        {
                            string strText = StringTable.errNofileSelected();
                            MessageBoxButtons msgButton = MessageBoxButtons.OK;
                            MessageBox.Show(strText, MessageBoxTitle, msgButton, MessageBoxIcon.Warning);
                            return;
                        }

                        // exportName keeps the default name unless both filterEnabledCheck and customNameCheck are checked, in which
                        // case customNameBox.Text is used instead.
                        exportName = StringTable.defMailboxName();
                        // ShowSummaryMessage is reset to false at every start.
                        ShowSummaryMessage = false;
                        // Each checked option must have non-empty text. The checks run in a fixed
                        // order: fromFilterCheck, senderFilterCheck, ccFilterCheck,
                        // passwordCheckBox, dateFilterCheck, then customNameCheck. The first empty
                        // box shows its own warning and ends the click with nothing started. With
                        // filterEnabledCheck unchecked, none of these checks apply.
                        if (filterEnabledCheck.Checked)
                        {
                            if (fromFilterCheck.Checked)
                            {
                                if (fromFilterBox.Text.Length == 0)
                                {
                                    string strText = StringTable.errOptionPath1();
                                    MessageBoxButtons msgButton = MessageBoxButtons.OK;
                                    MessageBox.Show(strText, MessageBoxTitle, msgButton, MessageBoxIcon.Warning);
                                    return;
                                }
                            }
                            if (senderFilterCheck.Checked)
                            {
                                if (senderFilterBox.Text.Length == 0)
                                {
                                    string strText = StringTable.errOptionPath2();
                                    MessageBoxButtons msgButton = MessageBoxButtons.OK;
                                    MessageBox.Show(strText, MessageBoxTitle, msgButton, MessageBoxIcon.Warning);
                                    return;
                                }
                            }
                            if (ccFilterCheck.Checked)
                            {
                                if (ccFilterBox.Text.Length == 0)
                                {
                                    string strText = StringTable.errOptionPath3();
                                    MessageBoxButtons msgButton = MessageBoxButtons.OK;
                                    MessageBox.Show(strText, MessageBoxTitle, msgButton, MessageBoxIcon.Warning);
                                    return;
                                }
                            }
                            if (passwordCheckBox.Checked)
                            {
                                if (passwordTextBox.Text.Length == 0)
                                {
                                    string strText = StringTable.errOptionPath4();
                                    MessageBoxButtons msgButton = MessageBoxButtons.OK;
                                    MessageBox.Show(strText, MessageBoxTitle, msgButton, MessageBoxIcon.Warning);
                                    return;
                                }
                            }
                            if (dateFilterCheck.Checked)
                            {
                                if (dateFilterBox.Text.Length == 0)
                                {
                                    string strText = StringTable.errOptionPath5();
                                    MessageBoxButtons msgButton = MessageBoxButtons.OK;
                                    MessageBox.Show(strText, MessageBoxTitle, msgButton, MessageBoxIcon.Warning);
                                    return;
                                }
                            }
                            if (customNameCheck.Checked)
                            {

                                if (customNameBox.Text.Length == 0)
                                {
                                    string strText = StringTable.errMailboxName();
                                    MessageBoxButtons msgButton = MessageBoxButtons.OK;
                                    MessageBox.Show(strText, MessageBoxTitle, msgButton, MessageBoxIcon.Warning);
                                    return;
                                }

                                // The custom name is used exactly as typed. Because it now differs
                                // from the default, the output name built below gets no time
                                // stamp.
                                exportName = customNameBox.Text;
                            }
                        }

                        // Any exception while writing the log header is swallowed, and the export
                        // start continues.
                        try
                        {
                            // When the file at OutputDirectory plus StringTable.sampleLogFile()
                            // already exists, two empty entries are written before the new header.
                            string strPath_story = OutputDirectory + StringTable.sampleLogFile();

                            if (File.Exists(strPath_story))
                            {
                                this.AppendLogEntry(StringTable.strempty());
                                this.AppendLogEntry(StringTable.strempty());
                            }

                            // The header is a separator, the start text with the current time, and
                            // another separator. The type line follows it.
                            string nowDt = System.DateTime.Now.ToString(StringTable.strDateTimeFormat());
                            string sessionLog = StringTable.logStartBrowser() + nowDt;
                            this.AppendLogEntry(StringTable.logSeparator());
                            this.AppendLogEntry(sessionLog);
                            this.AppendLogEntry(StringTable.logSeparator());


                            // Only conversionMode values 0 to 34 write a type line; any other value writes
                            // none.
                            if (conversionMode == 0) this.AppendLogEntry(StringTable.msgExportType0());
                            else if (conversionMode == 1) this.AppendLogEntry(StringTable.msgExportType1());
                            else if (conversionMode == 2) this.AppendLogEntry(StringTable.msgExportType2());
                            else if (conversionMode == 3) this.AppendLogEntry(StringTable.msgExportType3());
                            else if (conversionMode == 4) this.AppendLogEntry(StringTable.msgExportType4());
                            else if (conversionMode == 5) this.AppendLogEntry(StringTable.msgExportType5());
                            else if (conversionMode == 6) this.AppendLogEntry(StringTable.msgExportType6());
                            else if (conversionMode == 7) this.AppendLogEntry(StringTable.msgExportType7());
                            else if (conversionMode == 8) this.AppendLogEntry(StringTable.msgExportType8());
                            else if (conversionMode == 9) this.AppendLogEntry(StringTable.msgExportType9());
                            else if (conversionMode == 10) this.AppendLogEntry(StringTable.msgExportType10());
                            else if (conversionMode == 11) this.AppendLogEntry(StringTable.msgExportType11());
                            else if (conversionMode == 12) this.AppendLogEntry(StringTable.msgExportType12());
                            else if (conversionMode == 13) this.AppendLogEntry(StringTable.msgExportType13());
                            else if (conversionMode == 14) this.AppendLogEntry(StringTable.msgExportType14());
                            else if (conversionMode == 15) this.AppendLogEntry(StringTable.msgExportType15());
                            else if (conversionMode == 16) this.AppendLogEntry(StringTable.msgExportType16());
                            else if (conversionMode == 17) this.AppendLogEntry(StringTable.msgExportType17());
                            else if (conversionMode == 18) this.AppendLogEntry(StringTable.msgExportType18());
                            else if (conversionMode == 19) this.AppendLogEntry(StringTable.msgExportType19());
                            else if (conversionMode == 20) this.AppendLogEntry(StringTable.msgExportType20());
                            else if (conversionMode == 21) this.AppendLogEntry(StringTable.msgExportType21());
                            else if (conversionMode == 22) this.AppendLogEntry(StringTable.msgExportType22());
                            else if (conversionMode == 23) this.AppendLogEntry(StringTable.msgExportType23());
                            else if (conversionMode == 24) this.AppendLogEntry(StringTable.msgExportType24());
                            else if (conversionMode == 25) this.AppendLogEntry(StringTable.msgExportType25());
                            else if (conversionMode == 26) this.AppendLogEntry(StringTable.msgExportType26());
                            else if (conversionMode == 27) this.AppendLogEntry(StringTable.msgExportType27());
                            else if (conversionMode == 28) this.AppendLogEntry(StringTable.msgExportType28());
                            else if (conversionMode == 29) this.AppendLogEntry(StringTable.msgExportType29());
                            else if (conversionMode == 30) this.AppendLogEntry(StringTable.msgExportType30());
                            else if (conversionMode == 31) this.AppendLogEntry(StringTable.msgExportType31());
                            else if (conversionMode == 32) this.AppendLogEntry(StringTable.msgExportType32());
                            else if (conversionMode == 33) this.AppendLogEntry(StringTable.msgExportType33());
                            else if (conversionMode == 34) this.AppendLogEntry(StringTable.msgExportType34());

                        }
                        catch
                        {
                        }

                        ReportStatusMessage(-1);

                        string NowDate = System.DateTime.Now.ToString(StringTable.strDateTimeFormat());

                        // desktopOutputPath is the desktop folder plus the export name. A default
                        // name also gets StringTable.strExportSeparator() and NowDate appended; a
                        // custom name is used bare.
                        desktopOutputPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                        if (exportName != StringTable.defMailboxName())
                            desktopOutputPath = desktopOutputPath + StringTable.strSlash() + exportName;
                        else
                            desktopOutputPath = desktopOutputPath + StringTable.strSlash() + exportName + StringTable.strExportSeparator() + NowDate;

                        // Types 22 to 34 run on the background worker exchangeWorker instead of a thread. Here
                        // outputPathBox.Text is overwritten with the current time, so the folder-path check
                        // below does not apply to them.
                        if (conversionMode == 22 ||
                        conversionMode == 23 ||
                        conversionMode == 24 ||
                        conversionMode == 25 ||
                        conversionMode == 26 ||
                        conversionMode == 27 ||
                        conversionMode == 28 ||
                        conversionMode == 29 ||
                        conversionMode == 30 ||
                        conversionMode == 31 ||
                        conversionMode == 32 ||
                        conversionMode == 33 || conversionMode == 34)
                        {
                            string formatdt = System.DateTime.Now.ToString(StringTable.strDateTimeFormat());
                            outputPathBox.Text = formatdt;
                            actionButton.Text = StringTable.btnStop();
                            // The credential boxes are locked and trimmed of surrounding spaces
                            // before the worker starts. Any error while trimming is ignored.
                            userNameBox.Enabled = false;
                            passwordBox.Enabled = false;
                            // this.Client is reset to null before each run of exchangeWorker.
                            this.Client = null;

                            try
                            {
                                userNameBox.Text = userNameBox.Text.Trim();
                                passwordBox.Text = passwordBox.Text.Trim();
                            }
                            catch
                            {
                            }

                            // If exchangeWorker is still busy, RunWorkerAsync throws
                            // InvalidOperationException. The outer catch then shows that exception
                            // in a message box.
                            exchangeWorker.RunWorkerAsync();
                        }
                        else
                        {
                            // Every other type needs a non-blank outputPathBox.Text. A selectedFormat that matches
                            // neither mode starts nothing.
                            if (outputPathBox.Text.Trim() != string.Empty)
                            {
                                // selectedFormat chooses between two dispatch tables. The standard
                                // mode covers types 1 to 14 and 16 to 21; the alternate mode
                                // covers only 0 and 15.
                                if (selectedFormat == StringTable.strExportModeStandard())
                                {
                                    DirectoryInfo di;
                                    // Type 18 is excluded because it builds its own output folder
                                    // under defaultOutputRoot further down.
                                    if (!Directory.Exists(outputPathBox.Text) && conversionMode != 18)
                                    {
                                        // Directory.CreateDirectory also creates any missing
                                        // parent folders of outputPathBox.Text.
                                        di = Directory.CreateDirectory(outputPathBox.Text);
                                    }

                                    if (conversionMode == 2 || conversionMode == 3)
                                    {
                                        // Types 2 and 3 share ExportFormat2, and 6 and 7 share
                                        // ExportFlat. Type 11 in the second chain uses
                                        // ExportFormat2 as well.
                                        workerThread = new Thread(ExportFormat2);
                                    }
                                    else if (conversionMode == 1)
                                    {
                                        workerThread = new Thread(ExportFormat1);
                                    }
                                    else if (conversionMode == 4)
                                    {
                                        workerThread = new Thread(ExportFormat20);
                                    }
                                    else if (conversionMode == 5)
                                    {
                                        workerThread = new Thread(ExportToSubfolders);
                                    }
                                    else if (conversionMode == 6 || conversionMode == 7)
                                    {
                                        workerThread = new Thread(ExportFlat);
                                    }
                                    else if (conversionMode == 8)
                                    {
                                        workerThread = new Thread(ExportFormat6);
                                    }
                                    else if (conversionMode == 9)
                                    {
                                        workerThread = new Thread(ExportFormat7);
                                    }
                                    else if (conversionMode == 10)
                                    {
                                        workerThread = new Thread(ExportFormat8);
                                    }

                                    // This second chain covers types 11 to 21. Its values do not
                                    // overlap the first chain, so at most one assignment to workerThread is
                                    // made.
                                    if (conversionMode == 11)
                                    {
                                        workerThread = new Thread(ExportFormat2);
                                    }
                                    else if (conversionMode == 12)
                                    {
                                        workerThread = new Thread(ExportFormat18);
                                    }
                                    else if (conversionMode == 13)
                                    {
                                        workerThread = new Thread(ExportFormat19);
                                    }
                                    else if (conversionMode == 14)
                                    {
                                        workerThread = new Thread(ExportFormat5);
                                    }
                                    else if (conversionMode == 16)
                                    {
                                        string formatdt = System.DateTime.Now.ToString(StringTable.strDateFormat());
                                        // tarGzPath is built from outputPathBox.Text before the suffix is added on
                                        // the next line. Swapping the two lines would change tarGzPath.
                                        tarGzPath = outputPathBox.Text;
                                        tarGzPath = tarGzPath + StringTable.strSlash() + formatdt + StringTable.strAttachmentFolder();
                                        // After tarGzPath is built, outputPathBox.Text gets
                                        // StringTable.strAttachmentSuffix() appended and that
                                        // folder is created. The folder created for type 16 is
                                        // therefore the typed path plus that suffix.
                                        outputPathBox.Text = outputPathBox.Text + StringTable.strAttachmentSuffix();
                                        di = Directory.CreateDirectory(outputPathBox.Text);
                                        workerThread = new Thread(ExportToTarGz);
                                    }
                                    else if (conversionMode == 17)
                                    {
                                        workerThread = new Thread(ExportFormat16);
                                    }
                                    else if (conversionMode == 18 || conversionMode == 19)
                                    {
                                        // Types 18 and 19 hide the folder picker and replace the
                                        // typed folder with paths under defaultOutputRoot.
                                        folderComboBox.Enabled = false;
                                        folderComboBox.Visible = false;
                                        folderLabel.Visible = false;
                                        // A failure to create defaultOutputRoot is ignored; the later file and
                                        // folder creation then reports through the outer catch.
                                        if (!Directory.Exists(defaultOutputRoot))
                                        {
                                            try
                                            {
                                                Directory.CreateDirectory(defaultOutputRoot);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        String nowDt = System.DateTime.Now.ToString(StringTable.strDateTimeFormat());

                                        // The name follows the same rule as desktopOutputPath: a
                                        // custom name bare, a default name plus the separator and
                                        // time.
                                        if (exportName != StringTable.defMailboxName())
                                            currentMboxPath = defaultOutputRoot + StringTable.strSlash() + exportName;
                                        else
                                            currentMboxPath = defaultOutputRoot + StringTable.strSlash() + exportName + StringTable.strExportSeparator() + nowDt;

                                        // An empty file is created at currentMboxPath and its
                                        // handle closed at once. File.Create truncates any
                                        // existing file of that name.
                                        System.IO.File.Create(currentMboxPath).Close();

                                        // currentMboxPath first names a file and is then reused as the export
                                        // folder path. That path also becomes the new outputPathBox.Text.
                                        if (exportName != StringTable.defMailboxName()) currentMboxPath = defaultOutputRoot + StringTable.strSlash() + exportName + StringTable.msgEXPORT(); else currentMboxPath = defaultOutputRoot + StringTable.strSlash() + exportName + StringTable.strExportSeparator() + nowDt + StringTable.msgEXPORT();
                                        System.IO.Directory.CreateDirectory(currentMboxPath);
                                        outputPathBox.Text = currentMboxPath;


                                        workerThread = new Thread(ExportToMboxWriter);
                                    }
                                    else if (conversionMode == 20)
                                    {
                                        workerThread = new Thread(ExportToZip);
                                    }
                                    else if (conversionMode == 21)
                                    {
                                        workerThread = new Thread(ExportToOlm);
                                    }

                                    // The controls are locked and the button switched to the stop
                                    // text only when one of the branches above has assigned a
                                    // thread.
                                    if (workerThread != null)
                                    {
                                        actionButton.Text = StringTable.btnStop();
                                        browseButton.Enabled = false;
                                        folderComboBox.Enabled = false;
                                        formatComboBox.Enabled = false;
                                        encodingComboBox.Enabled = false;
                                    }
                                    workerThread.Start();
                                }
                                else if (selectedFormat == StringTable.strExportModeAlternate())
                                {
                                    // In the alternate mode, type 0 runs ConvertToPst and type 15
                                    // runs ConvertNotesDatabases.
                                    if (conversionMode == 0)
                                        workerThread = new Thread(ConvertToPst);
                                    else if (conversionMode == 15)
                                        workerThread = new Thread(ConvertNotesDatabases);

                                    if (workerThread != null)
                                    {
                                        actionButton.Text = StringTable.btnStop();
                                        folderComboBox.Enabled = false;
                                        formatComboBox.Enabled = false;
                                    }
                                    workerThread.Start();
                                }
                            }
                            else
                            {
                                // A blank output folder shows a warning, and ResetControlState
                                // restores the controls.
                                string strText = StringTable.errFolderPath();
                                MessageBoxButtons msgButton = MessageBoxButtons.OK;
                                MessageBox.Show(strText, MessageBoxTitle, msgButton, MessageBoxIcon.Warning);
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
                // Reached from step 1, step 2, step 3 with a path, and a completed step 4. Step 5
                // and above returned earlier.
                currentStep++;
                this.ConvertStart(currentStep);
                // On reaching step 3, IncludeAllFiles is set and both trees and FolderNames are cleared before scanWorker starts
                // filling them again. Because IncludeAllFiles is now true, the walk-up loop above accepts every
                // checked path as it stands.
                if ((currentStep) == 3)
                {
                    IncludeAllFiles = true;
                    scanStopRequested = false;
                    if (rootNode != null) rootNode.Nodes.Clear();
                    if (sourceTreeView != null) sourceTreeView.Nodes.Clear();
                    FolderNames.Clear();
                    optionsGroup.Visible = true;
                    optionsButton.Visible = true;
                    scanWorker.RunWorkerAsync();
                }

            }
        }

        /// <summary>
        /// Going back is offered only while workerThread is null. Once a thread has been assigned, even a
        /// finished one, this warns instead.
        /// </summary>
        private void OnBackClicked(object sender, System.EventArgs e)
        {
            if (workerThread != null)
            {
                if (workerThread != null)
                {
                    // The thread is paused only while it is still running. A finished thread is
                    // left as it is while the warning shows.
                    if (workerThread.IsAlive)
                        workerThread.Suspend();
                }
                string strText = StringTable.errMBPath();
                MessageBoxButtons msgButton = MessageBoxButtons.OK;
                MessageBox.Show(strText, MessageBoxTitle, msgButton, MessageBoxIcon.Warning);

                if (workerThread != null)
                {
                    if (workerThread.IsAlive)
                        workerThread.Resume();
                }
            }
            else
            {
                string strText = StringTable.msgConfirmCancel();
                MessageBoxButtons msgButton = MessageBoxButtons.YesNo;
                DialogResult drResult = MessageBox.Show(strText, MessageBoxTitle, msgButton, MessageBoxIcon.Question);
                if (drResult == DialogResult.Yes)
                {
                    // Only after Yes does the wizard move back one step, redrawn through
                    // ConvertStart.
                    currentStep--;
                    this.ConvertStart(currentStep);
                }
            }
        }

        /// <summary>
        /// Builds a two-level tree: a root named after the machine, with one child for the source
        /// folder whose Tag and Text are that path. The child gets a single placeholder node with
        /// StringTable.strLoading(), which gives it an expand marker before its real children
        /// exist. Invoke runs AddAndExpandRootNode on the form's UI thread and waits for it, so
        /// this method can be called from a worker thread.
        /// </summary>
        void CreateDesktopRootNodeLocal()
        {
            rootNode = new TreeNode(System.Environment.MachineName, 0, 0);
            TreeNode prepathNode = new TreeNode(sourcePathBox.Text, 2, 2);
            prepathNode.Tag = sourcePathBox.Text;
            prepathNode.Text = sourcePathBox.Text;

            prepathNode.Nodes.Add(StringTable.strLoading());
            rootNode.Nodes.Add(prepathNode);
            this.Invoke(new MethodInvoker(AddAndExpandRootNode));
        }

        /// <summary>
        /// Walks the tree depth-first, each node before its children, and returns the paths of
        /// checked nodes that are not existing directories. Unchecked nodes are still searched, so
        /// a checked child under an unchecked parent is found. Each returned path has its node
        /// appended to ListSelectedNode in the same order, which OnNextClicked relies on when it
        /// pairs them by index. A null collection gives an empty list.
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
                        // attr stays zero for anything that is not an existing directory, so files
                        // and missing paths pass the test below. Only nodes whose FullPath is an
                        // existing directory are skipped, and their children are still visited.
                        System.IO.FileAttributes attr = (FileAttributes)0;
                        if (System.IO.Directory.Exists(node.FullPath))
                            attr = System.IO.File.GetAttributes(node.FullPath);

                        if (!(((attr & FileAttributes.Directory) == FileAttributes.Directory)))
                        {


                            string destpath = System.Environment.MachineName + StringTable.strSlash();
                            // Replace removes every occurrence of the machine name followed by
                            // StringTable.strSlash() from FullPath, not just the leading one.
                            string strPath = node.FullPath.Replace(destpath, StringTable.strempty());
                            // The suffix is added only when IncludeAllFiles is set, ignoreFolderFilter is not, and the path
                            // contains StringTable.pst_extension().
                            if (IncludeAllFiles && strPath.IndexOf(StringTable.pst_extension(), 0, StringComparison.OrdinalIgnoreCase) != -1 && !ignoreFolderFilter)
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
                    // Children are searched whether or not this node was checked. Their paths
                    // follow the parent's path in the result.
                    paths.AddRange(TreeCheckedNodesPaths(node.Nodes, ref ListSelectedNode));
                }
            }
            return paths;
        }
        private void OnHelpClicked(object sender, System.EventArgs e)
        {
            // Process.Start hands StringTable.strHelpLink() to the shell, which opens it with the
            // handler the system has registered for it.
            System.Diagnostics.ProcessStartInfo sinfo = new System.Diagnostics.ProcessStartInfo(StringTable.strHelpLink());
            System.Diagnostics.Process.Start(sinfo);
        }

        private void OnFormLoad(object sender, EventArgs e)
        {
            // tempDirectory becomes the system temp folder plus
            // StringTable.PSTConvertorTempMount(), the separator and the load time. An existing
            // folder of that name is deleted with all its contents and created anew, so each load
            // starts with an empty folder. Errors while deleting or creating are ignored, leaving
            // tempDirectory set even if the folder is missing.
            tempDirectory = Path.GetTempPath();
            try
            {
                string nowDt = DateTime.Now.ToString(StringTable.strDateTimeFormat());
                tempDirectory = tempDirectory + StringTable.PSTConvertorTempMount() + StringTable.strExportSeparator() + nowDt;

                try
                {
                    if (!Directory.Exists(tempDirectory))
                        Directory.CreateDirectory(tempDirectory);
                    else
                    {
                        Directory.Delete(tempDirectory, true);
                        Directory.CreateDirectory(tempDirectory);
                    }
                }
                catch
                {
                }

                // The trailing separator lets callers append file names to tempDirectory directly.
                tempDirectory += StringTable.strSlash();
            }
            catch
            {
            }

            // The tree, license and certificate setup runs after tempDirectory is set, and runs
            // even if the temp folder could not be prepared.
            InitializeSourceTree();
            InitializeLicenses();
            RequireValidCertificates();
        }

        protected override void Dispose(bool disposing)
        {
            // components is released only on an explicit dispose, not from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // base.Dispose always runs, whether or not components was set.
            base.Dispose(disposing);
        }


        private void btnSourcePath_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Adds a handler to ServicePointManager.ServerCertificateValidationCallback. The handler
        /// accepts a server certificate only when SslPolicyErrors is None, so any chain, name or
        /// missing-certificate error makes the handshake fail. The setting is process-wide and
        /// covers HTTPS requests made through WebRequest and ServicePointManager.
        /// </summary>
        public static void RequireValidCertificates()
        {
            ServicePointManager.ServerCertificateValidationCallback += delegate(
            Object obj, X509Certificate certificate, X509Chain chain,
            SslPolicyErrors errors)
            {
                return errors == SslPolicyErrors.None;
            };
        }
    }
}
