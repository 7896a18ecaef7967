/*
 * Resets the main form and signs in to mail servers before a background transfer starts.
 * ResetControlState puts the form back to idle after a run or a failure, choosing which controls
 * to show from conversionMode. ExchangeServerOption creates an EWS client and reads the mailbox,
 * then either lists mailboxes when impersonation is on or starts UploadToExchange through
 * StartMailThread. IMAPOption checks the IMAP login with Chilkat before StartImportThread.
 * GmailOption either signs in through Google OAuth or prepares the target folder with MailBee
 * (TestImapConnection) and then Aspose IMAP before StartExportThread. The sign-in methods fill the
 * shared strIMAP_*, iIMAP_Port, i_TransferEngine and b_RootLocationChanged fields, and the Start*
 * methods marshal to the UI thread, lock the input fields and start one worker thread.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using App.Strings;

namespace WelneLix
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Puts the form back into its idle layout for the current conversionMode and clears the
        /// per-run flags and counters. A worker thread can call it, because it re-invokes itself on
        /// the UI thread. The whole body sits in a catch-all, so an exception partway through
        /// leaves the form partly reset without any message.
        /// </summary>
        private void ResetControlState()
        {
            try
            {
                // The check is made on the sourceFolderOption control, but the call is made through the form, so
                // both must belong to the same UI thread for the marshalling to be correct.
                if (sourceFolderOption.InvokeRequired)
                {
                    // The delegate wraps this same method. Invoke blocks the calling worker until
                    // the UI thread has finished the reset, so the worker never continues while
                    // the controls are half updated.
                    ActionHandler handler = new ActionHandler(ResetControlState);
                    this.Invoke(handler);
                }
                else
                {
                    // Clears the run flags (saved, stop and cancel requests) so the next run does
                    // not start with a stop or cancel left over from this one. Setting
                    // workerThread to null only drops the reference and does not end a thread that
                    // is still running.
                    attachmentsSaved = false;
                    optionsGroup.Visible = false;
                    optionsButton.Visible = false;
                    scanStopRequested = false;
                    workerThread = null;
                    actionButton.Enabled = true;

                    progressBar.Visible = false;
                    progressLabel.Visible = false;

                    actionButton.Text = StringTable.EB();
                    cancelRequested = false;

                    formatComboBox.Enabled = true;

                    // processedFileCount and, further down, exportedCount both go back to zero, so
                    // the counts of the next run start fresh.
                    processedFileCount = 0;

                    // In modes 25 to 27 with impersonation checked, the idle label is aZ instead
                    // of the EB label set just above. The order of these two assignments matters,
                    // because the second overrides the first.
                    if (conversionMode == 25 || conversionMode == 26 || conversionMode == 27)
                    {
                        if (ImpersonateUsersCheckBox.Checked == true)
                        {
                            actionButton.Text = StringTable.aZ();
                        }
                    }

                    // These modes work without a folder choice, so the folder combo and its label
                    // are hidden. Mode 12 is the only one of them that also re-enables the
                    // encoding combo.
                    if (conversionMode == 0 || conversionMode == 5 || conversionMode == 12 || conversionMode == 13 || conversionMode == 15 || conversionMode == 16 || conversionMode == 18 || conversionMode == 19 || conversionMode == 20 || conversionMode == 21)
                    {
                        folderComboBox.Enabled = false;
                        folderComboBox.Visible = false;
                        folderLabel.Visible = false;

                        if (conversionMode == 12)
                        {
                            encodingComboBox.Enabled = true;
                        }
                    }
                    else
                    {
                        // Every other mode shows and enables the folder combo again, undoing a
                        // previous mode that had hidden it.
                        folderComboBox.Visible = true;
                        folderLabel.Visible = true;
                        folderComboBox.Enabled = true;
                        folderComboBox.Visible = true;
                    }

                    // Modes 22 to 34 are the mail-server sign-in modes. For them, the reset drops
                    // any EWS client, hides the local output-path controls and shows the user name
                    // field again.
                    if (conversionMode == 22 || conversionMode == 23 || conversionMode == 24 || conversionMode == 25 || conversionMode == 26 || conversionMode == 27 || conversionMode == 28 || conversionMode == 29 || conversionMode == 30 || conversionMode == 31 || conversionMode == 32 || conversionMode == 33 || conversionMode == 34)
                    {
                        // Dispose is wrapped in an empty catch so that a failing client cannot
                        // stop the rest of the reset. Client is set to null afterwards either way,
                        // so ExchangeServerOption always builds a new client on the next run.
                        try
                        {
                            if (Client != null)
                            {
                                Client.Dispose();
                            }
                        }
                        catch
                        {
                        }

                        Client = null;
                        // The output format is forced to the bA table value whenever one of the
                        // server modes is reset.
                        selectedFormat = StringTable.bA();
                        folderComboBox.Enabled = false;
                        folderComboBox.Visible = false;
                        folderLabel.Visible = false;
                        outputPathLabel.Visible = false;
                        outputPathBox.Visible = false;
                        browseButton.Visible = false;
                        userNameLabel.Visible = true;
                        userNameBox.Visible = true;

                        // Modes 23 and 25 have no password field shown. For the other server
                        // modes, statusLabel and passwordBox are made visible only when
                        // hideDetailsCheckBox is unchecked; when it is checked, their visibility
                        // is left as it was.
                        if (conversionMode == 23 || conversionMode == 25)
                        {
                            statusLabel.Visible = false;
                            passwordBox.Visible = false;
                        }
                        else
                        {
                            if (hideDetailsCheckBox.Checked == false)
                            {
                                statusLabel.Visible = true;
                                passwordBox.Visible = true;
                            }
                        }

                        // Re-enables the credential and server fields that StartMailThread,
                        // StartImportThread and StartExportThread disable when a worker starts.
                        userNameBox.Enabled = true;
                        passwordBox.Enabled = true;
                        primaryValueBox.Enabled = true;
                        secondaryValueBox.Enabled = true;
                    }

                    // The output path box and browse button are unlocked again, because
                    // StartProcessingThread and the other Start* methods disable browseButton for
                    // the run.
                    outputPathBox.Enabled = true;
                    browseButton.Enabled = true;

                    // The output path text is overwritten with the aj table value, which also
                    // replaces any prefixed folder name that SetFolderText wrote during sign-in.
                    outputPathBox.Text = StringTable.aj();

                    // b_RootLocationChanged is set to true elsewhere only when the target folder had to be created
                    // under a prefixed name. Clearing it keeps a previous run's fallback from
                    // carrying into the next one.
                    b_RootLocationChanged = false;
                    // exportedCount is cleared together with b_RootLocationChanged, so neither
                    // carries into the next export.
                    exportedCount = 0;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Context menu handler that writes the chosen item's text into column 1 of the grid row
        /// whose index is stored in gridContextMenu.Tag. Any other sender is ignored.
        /// </summary>
        private void ApplyMenuItemToRow(object sender, System.EventArgs e)
        {
            if (!(sender is ToolStripItem))
            {
                return;
            }

            ToolStripItem menuItem = (ToolStripItem)sender;

            // The item whose text equals StringAt536 writes the aj table value into the cell in
            // place of its own text. Every other item copies its own text into the cell.
            if (menuItem.Text == StringTable.StringAt536())
            {
                // gridContextMenu.Tag must hold a boxed int row index when the menu opens. Any other value
                // makes the cast throw, and nothing here catches it.
                reportGrid.Rows[(int)gridContextMenu.Tag].Cells[1].Value = StringTable.aj();
            }
            else
                reportGrid.Rows[(int)gridContextMenu.Tag].Cells[1].Value = menuItem.Text;
        }

        /// <summary>
        /// Starts ConvertExchangeMailboxes on a new thread, marshalling to the UI thread first when
        /// needed. Unlike StartMailThread, it leaves primaryValueBox enabled and locks only the
        /// browse button and the credential fields.
        /// </summary>
        private void StartProcessingThread()
        {
            try
            {
                if (sourceFolderOption.InvokeRequired)
                {
                    ProcessingStartHandler invoker = new ProcessingStartHandler(this.StartProcessingThread);
                    this.Invoke(invoker);
                }
                else
                {
                    // The action button stays enabled and is relabelled with Bb while the worker
                    // runs; ResetControlState later puts the idle label back.
                    actionButton.Enabled = true;
                    // A Thread created this way is a foreground thread by default, so it keeps the
                    // process alive until ConvertExchangeMailboxes returns.
                    workerThread = new Thread(new ThreadStart(ConvertExchangeMailboxes));
                    if (workerThread != null)
                    {
                        actionButton.Text = StringTable.Bb();
                        browseButton.Enabled = false;
                        userNameBox.Enabled = false;
                        passwordBox.Enabled = false;
                    }
                    // Start returns at once and this method does not wait for the worker. The
                    // thread is kept only in workerThread.
                    workerThread.Start();
                }
            }
            catch
            {
                // Any exception while creating or starting the thread puts the form straight back
                // to idle, without a message.
                ResetControlState();
            }
        }

        /// <summary>
        /// Validates the Exchange fields, creates the EWS client and reads the mailbox info. With
        /// impersonation checked, it loads the mailbox list and returns. Otherwise it starts the
        /// upload worker through StartMailThread. Every failure shows a warning and calls
        /// ResetControlState.
        /// </summary>
        public void ExchangeServerOption()
        {
            try
            {
                #region "验证必须输入数据"

                // User name, password and server must all be non-blank after trimming. If any one
                // is blank, the user is warned and the form is reset before any network call is
                // made.
                if (string.IsNullOrEmpty(userNameBox.Text.Trim()) || string.IsNullOrEmpty(passwordBox.Text.Trim()) || string.IsNullOrEmpty(primaryValueBox.Text.Trim()))
                {
                    string strErrMsg = StringTable.StringAt537();

                    MessageBoxButtons intButton = MessageBoxButtons.OK;

                    MessageBox.Show(strErrMsg, MessageBoxTitle, intButton, MessageBoxIcon.Warning);

                    ResetControlState();

                    return;
                }

                #endregion

                try
                {
                    // Progress or status is reported before sign-in: ReportProgress(0) when
                    // impersonating, ReportStatusMessage(-1) otherwise.
                    if (ImpersonateUsersCheckBox.Checked)
                    {
                        ReportProgress(0);
                    }
                    else
                    {
                        ReportStatusMessage(-1);
                    }

                    #region "设定通过邮件服务器的身份验证信息"

                    // ServicePointManager.SecurityProtocol is process-wide. When any protocol
                    // flags are set, they are replaced by TLS 1.2 alone; for example, Ssl3 | Tls
                    // (48 | 192 = 240) becomes Tls12 (3072). A value of 0 (SystemDefault) is left
                    // as it is, so the operating system keeps choosing the protocol.
                    int intUseProtocol = (int)ServicePointManager.SecurityProtocol;

                    try
                    {
                        if (intUseProtocol != 0)
                        {
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                        }
                    }
                    catch
                    {
                    }

                    // The EWS URL is built by wrapping the server text from primaryValueBox in two fixed table
                    // strings. The text is used as entered, without trimming.
                    string strMailboxServerName = StringTable.StringAt538() + primaryValueBox.Text + StringTable.StringAt539();

                    // The entry is split at the first aO separator, or at the first StringAt540
                    // separator if there is no aO. For a 15-character entry with the separator at
                    // index 6, characters 0 to 5 become the domain and characters 7 to 14 become
                    // the user name.
                    int intSeparator = userNameBox.Text.IndexOf(StringTable.aO());

                    if (intSeparator == -1)
                    {
                        intSeparator = userNameBox.Text.IndexOf(StringTable.StringAt540());
                    }

                    string strUserName = string.Empty;
                    string strDomain = string.Empty;

                    // Without a separator, the whole entry is the user name and the domain stays
                    // empty.
                    if (intSeparator != -1)
                    {
                        strDomain = userNameBox.Text.Substring(0, intSeparator);
                        strUserName = userNameBox.Text.Substring(intSeparator + 1);
                    }
                    else
                    {
                        strUserName = userNameBox.Text;
                    }

                    try
                    {
                        strDomain = strDomain.Trim();
                        strUserName = strUserName.Trim();
                    }
                    catch
                    {
                    }

                    // The password is passed exactly as typed, while the blank check above looked
                    // at its trimmed form. The domain and user name were trimmed just before.
                    Client = Aspose.Email.Clients.Exchange.WebService.EWSClient.GetEWSClient(strMailboxServerName, strUserName, passwordBox.Text, strDomain);

                    // With UseSlashAsFolderSeparator set, folder paths given to this client use
                    // '/' between levels.
                    Client.UseSlashAsFolderSeparator = true;

                    #endregion

                    #region "获取邮箱列表"

                    // GetMailboxInfo is the first call that talks to the server. A rejected login
                    // or an unreachable server throws here, and the catch below turns it into the
                    // StringAt541 warning.
                    mailboxInfo = Client.GetMailboxInfo();

                    if (Client == null)
                    {
                        string strErrMsg = StringTable.StringAt541();

                        MessageBoxButtons intButton = MessageBoxButtons.OK;

                        MessageBox.Show(strErrMsg, MessageBoxTitle, intButton, MessageBoxIcon.Warning);

                        ResetControlState();

                        return;
                    }

                    // The same mailbox info object is stored both in mailboxInfo and in useInfo.
                    useInfo = mailboxInfo;

                    if (ImpersonateUsersCheckBox.Checked)
                    {
                        try
                        {
                            // With impersonation, the mailbox list is loaded and reported, and the
                            // method returns without starting a thread. If GetMailboxes throws, the
                            // catch below reports it.
                            sourceContacts = Client.GetMailboxes();

                            // adminMailboxesListed tells later code that sourceContacts was filled
                            // by GetMailboxes. The non-impersonated branch sets it to false, so a
                            // previous listing does not count for this run.
                            adminMailboxesListed = true;

                            ReportProgress(1);

                            return;
                        }
                        catch
                        {
                            throw;
                        }
                    }
                    else
                        adminMailboxesListed = false;

                    #endregion
                }
                catch (System.Exception)
                {
                    // A failure once the client was created (its mailbox can't be read, e.g. for a
                    // wrong password, or the mailboxes listed) stops the flow as a failure to create
                    // it does.
                    string strErrMsg = StringTable.StringAt541();

                    MessageBoxButtons intButton = MessageBoxButtons.OK;

                    MessageBox.Show(strErrMsg, MessageBoxTitle, intButton, MessageBoxIcon.Warning);

                    ResetControlState();

                    return;
                }

                // Reached only without impersonation and with the client signed in;
                // StartMailThread then runs UploadToExchange on the client stored in Client.
                StartMailThread();
            }
            catch (System.Exception)
            {
                // This outer catch only sees exceptions thrown outside the inner sign-in block,
                // such as one from the first validation step. It reports them with the general
                // StringAt542 message.
                string strErrMsg = StringTable.StringAt542();

                MessageBoxButtons intButton = MessageBoxButtons.OK;
                MessageBox.Show(strErrMsg, MessageBoxTitle, intButton, MessageBoxIcon.Warning);

                ResetControlState();
            }
        }

        /// <summary>
        /// Starts UploadToExchange on a new thread and locks the credential, server and browse fields.
        /// Calls from a worker are marshalled to the UI thread.
        /// </summary>
        private void StartMailThread()
        {
            try
            {
                if (sourceFolderOption.InvokeRequired)
                {
                    MailStartHandler invoker = new MailStartHandler(this.StartMailThread);
                    this.Invoke(invoker);
                }
                else
                {
                    // Same pattern as StartProcessingThread, but primaryValueBox is locked as
                    // well, so the server cannot be changed while the upload runs.
                    actionButton.Enabled = true;
                    workerThread = new Thread(new ThreadStart(UploadToExchange));
                    if (workerThread != null)
                    {
                        actionButton.Text = StringTable.Bb();
                        browseButton.Enabled = false;
                        userNameBox.Enabled = false;
                        passwordBox.Enabled = false;
                        primaryValueBox.Enabled = false;
                    }
                    // If the thread cannot be created or started, the catch below resets the form
                    // without a message.
                    workerThread.Start();
                }
            }
            catch
            {
                ResetControlState();
            }
        }

        /// <summary>
        /// Checks the IMAP credentials with a Chilkat connection that is used only as a login test.
        /// Mode 30 falls back to two more hosts. On success it leaves the server, port and
        /// credentials in the strIMAP_* fields and starts ConvertMailboxFiles through
        /// StartImportThread.
        /// </summary>
        public void IMAPOption()
        {
            try
            {
                // User name and password must be non-blank after trimming; the server fields of
                // modes 31 to 34 are checked later.
                if (userNameBox.Text.Trim() == string.Empty || passwordBox.Text.Trim() == string.Empty)
                {
                    string strErrMsg = string.Empty;

                    // The warning text depends on the mode. For a mode outside this list,
                    // strErrMsg stays empty and the message box shows no text.
                    if (conversionMode == 22)
                        strErrMsg = StringTable.StringAt543();
                    else if (conversionMode == 24)
                        strErrMsg = StringTable.StringAt544();
                    else if (conversionMode == 28)
                        strErrMsg = StringTable.StringAt545();
                    else if (conversionMode == 29)
                        strErrMsg = StringTable.StringAt546();
                    else if (conversionMode == 30)
                        strErrMsg = StringTable.StringAt547();
                    else if (conversionMode == 31 || conversionMode == 32 || conversionMode == 33 || conversionMode == 34)
                        strErrMsg = StringTable.StringAt548();

                    MessageBox.Show(strErrMsg, MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    ResetControlState();

                    return;
                }

                // The Chilkat component is unlocked with a table string before any use. If the
                // unlock fails or throws, StringAt550 is shown and the method returns without
                // calling ResetControlState, so the form stays as it was.
                Chilkat.Imap imap;

                try
                {
                    imap = new Chilkat.Imap();

                    bool blnUnlocked = imap.UnlockComponent(StringTable.StringAt549());

                    if (blnUnlocked == false)
                    {
                        MessageBox.Show(StringTable.StringAt550(), MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
                catch
                {
                    MessageBox.Show(StringTable.StringAt550(), MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                try
                {
                    // Only a status message (-1) is reported here, with no progress value.
                    ReportStatusMessage(-1);

                    string strLoginName;
                    bool blnConnected;
                    bool blnLoggedIn;

                    // The fixed providers always use implicit SSL on port 993. The custom modes 31
                    // to 34 take the host from primaryValueBox and the port from secondaryValueBox.
                    if (conversionMode == 22 || conversionMode == 28)
                    {
                        strIMAP_Server = StringTable.StringAt552();
                        iIMAP_Port = 993;
                    }
                    else if (conversionMode == 24)
                    {
                        strIMAP_Server = StringTable.StringAt554();
                        iIMAP_Port = 993;
                    }
                    else if (conversionMode == 29)
                    {
                        strIMAP_Server = StringTable.StringAt555();
                        iIMAP_Port = 993;
                    }
                    else if (conversionMode == 30)
                    {
                        strIMAP_Server = StringTable.StringAt556();
                        iIMAP_Port = 993;
                    }
                    else if (conversionMode == 31 || conversionMode == 32 || conversionMode == 33 || conversionMode == 34)
                    {
                        if (primaryValueBox.Text.Trim() == string.Empty || secondaryValueBox.Text.Trim() == string.Empty)
                        {
                            string strErrMsg = string.Empty;

                            if (primaryValueBox.Text.Trim() == string.Empty)
                                strErrMsg = StringTable.StringAt557();
                            else
                                strErrMsg = StringTable.StringAt558();

                            MessageBox.Show(strErrMsg, MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                            ResetControlState();

                            return;
                        }

                        strIMAP_Server = primaryValueBox.Text;
                        // If the port is not a number, TryParse leaves iIMAP_Port at 0, and the connect
                        // attempt then fails.
                        int.TryParse(secondaryValueBox.Text, out iIMAP_Port);
                    }

                    // The credentials are stored untrimmed in the shared fields, so leading or
                    // trailing spaces in the boxes are sent to the server.
                    strIMAP_UserName = userNameBox.Text;
                    strIMAP_Password = passwordBox.Text;
                    strLoginName = strIMAP_UserName;

                    imap.Ssl = true;
                    imap.Port = iIMAP_Port;

                    // blnLoggedIn is preset to true, so when Connect fails the connect result
                    // alone decides the outcome. When it connects, Login decides, and the session
                    // is closed at once because it only checks the credentials.
                    blnConnected = imap.Connect(strIMAP_Server);
                    blnLoggedIn = true;

                    if (blnConnected)
                    {
                        blnLoggedIn = imap.Login(strLoginName, strIMAP_Password);

                        imap.Disconnect();
                    }

                    // In mode 30, a failure moves on to StringAt559 and then StringAt560, both on
                    // port 993 with the same credentials. Every other mode fails straight away
                    // with its own message. When a fallback host logs in, strIMAP_Server keeps
                    // that host.
                    if (blnConnected == false || blnLoggedIn == false)
                    {
                        if (conversionMode == 30)
                        {
                            strIMAP_Server = StringTable.StringAt559();
                            iIMAP_Port = 993;
                            strIMAP_UserName = userNameBox.Text;
                            strIMAP_Password = passwordBox.Text;
                            strLoginName = strIMAP_UserName;

                            imap.Ssl = true;
                            imap.Port = iIMAP_Port;

                            blnConnected = imap.Connect(strIMAP_Server);
                            blnLoggedIn = true;

                            if (blnConnected)
                            {
                                blnLoggedIn = imap.Login(strLoginName, strIMAP_Password);
                                imap.Disconnect();
                            }

                            // The last mode 30 host is tried only when StringAt559 could not
                            // connect or log in.
                            if (blnConnected == false || blnLoggedIn == false)
                            {
                                strIMAP_Server = StringTable.StringAt560();
                                iIMAP_Port = 993;
                                strIMAP_UserName = userNameBox.Text;
                                strIMAP_Password = passwordBox.Text;
                                strLoginName = strIMAP_UserName;

                                imap.Ssl = true;
                                imap.Port = iIMAP_Port;

                                blnConnected = imap.Connect(strIMAP_Server);
                                blnLoggedIn = true;

                                if (blnConnected)
                                {
                                    blnLoggedIn = imap.Login(strLoginName, strIMAP_Password);
                                    imap.Disconnect();
                                }

                                if (blnConnected == false || blnLoggedIn == false)
                                {
                                    MessageBoxButtons intButton = MessageBoxButtons.OK;

                                    // For modes 22 and 28, the warning is followed by opening the
                                    // StringAt562 target with Process.Start; mode 24 opens
                                    // StringAt564 the same way. Modes 29 to 34 only show
                                    // StringAt565.
                                    if (conversionMode == 22 || conversionMode == 28)
                                    {
                                        MessageBox.Show(StringTable.StringAt561(), MessageBoxTitle, intButton, MessageBoxIcon.Warning);
                                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(StringTable.StringAt562()));
                                    }
                                    else if (conversionMode == 24)
                                    {
                                        MessageBox.Show(StringTable.StringAt563(), MessageBoxTitle, intButton, MessageBoxIcon.Warning);
                                        System.Diagnostics.Process.Start(StringTable.StringAt564());
                                    }
                                    else if (conversionMode == 29 || conversionMode == 30 || conversionMode == 31 || conversionMode == 32 || conversionMode == 33 || conversionMode == 34)
                                    {
                                        MessageBox.Show(StringTable.StringAt565(), MessageBoxTitle, intButton, MessageBoxIcon.Warning);
                                    }

                                    ResetControlState();

                                    return;
                                }
                            }
                        }
                        else
                        {
                            // For modes other than 30, a single failed connect or login ends the
                            // flow with the same mode-specific messages and a reset.
                            MessageBoxButtons intButton = MessageBoxButtons.OK;

                            if (conversionMode == 22 || conversionMode == 28)
                            {
                                MessageBox.Show(StringTable.StringAt561(), MessageBoxTitle, intButton, MessageBoxIcon.Warning);
                                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(StringTable.StringAt562()));
                            }
                            else if (conversionMode == 24)
                            {
                                MessageBox.Show(StringTable.StringAt563(), MessageBoxTitle, intButton, MessageBoxIcon.Warning);
                                System.Diagnostics.Process.Start(StringTable.StringAt564());
                            }
                            else if (conversionMode == 29 || conversionMode == 30 || conversionMode == 31 || conversionMode == 32 || conversionMode == 33 || conversionMode == 34)
                            {
                                MessageBox.Show(StringTable.StringAt565(), MessageBoxTitle, intButton, MessageBoxIcon.Warning);
                            }

                            ResetControlState();

                            return;
                        }
                    }
                    else
                    {
                        strIMAP_UserName = strLoginName;
                    }
                }
                catch (System.Exception)
                {
                    // Any exception during the check, including one from Connect or Login, is
                    // handled the same way as a rejected login.
                    MessageBoxButtons intButton = MessageBoxButtons.OK;

                    if (conversionMode == 22 || conversionMode == 28)
                    {
                        MessageBox.Show(StringTable.StringAt561(), MessageBoxTitle, intButton, MessageBoxIcon.Warning);
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(StringTable.StringAt562()));
                    }
                    else if (conversionMode == 24)
                    {
                        MessageBox.Show(StringTable.StringAt563(), MessageBoxTitle, intButton, MessageBoxIcon.Warning);
                        System.Diagnostics.Process.Start(StringTable.StringAt564());
                    }
                    else if (conversionMode == 29 || conversionMode == 30 || conversionMode == 31 || conversionMode == 32 || conversionMode == 33 || conversionMode == 34)
                    {
                        MessageBox.Show(StringTable.StringAt565(), MessageBoxTitle, intButton, MessageBoxIcon.Warning);
                    }

                    ResetControlState();

                    return;
                }

                // Reached only after a successful login, on the first host or on one of the mode
                // 30 fallbacks.
                StartImportThread();
            }
            catch (System.Exception)
            {
                // Covers exceptions from the first validation step, with the general StringAt542
                // message and a reset.
                string strErrMsg = StringTable.StringAt542();

                MessageBox.Show(strErrMsg, MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                ResetControlState();
            }
        }

        /// <summary>
        /// Signs in with MailBee and makes sure the target folder from outputPathBox exists,
        /// creating it, or a StringAt567-prefixed copy of it, when it is missing. It runs up to
        /// three attempts: the mode's own host, a retry (another host for modes 29 and 30, the same
        /// host otherwise), and a third host for mode 30 only. It returns true when the last
        /// attempt made did not fail, and it writes the shared strIMAP_* fields as a side effect.
        /// </summary>
        private bool TestImapConnection()
        {
            MailBee.ImapMail.Imap imap = null;
            bool blnFailed = false;
            string strParentFolder = null;

            // Same credential check and mode-specific message as IMAPOption. It returns false
            // after resetting the form, and GmailOption then goes down its Aspose branch, which
            // returns quietly on the same blank fields.
            if (userNameBox.Text.Trim() == string.Empty || passwordBox.Text.Trim() == string.Empty)
            {
                string strErrMsg = string.Empty;

                if (conversionMode == 22)
                    strErrMsg = StringTable.StringAt543();
                else if (conversionMode == 24)
                    strErrMsg = StringTable.StringAt544();
                else if (conversionMode == 28)
                    strErrMsg = StringTable.StringAt545();
                else if (conversionMode == 29)
                    strErrMsg = StringTable.StringAt546();
                else if (conversionMode == 30)
                    strErrMsg = StringTable.StringAt547();
                else if (conversionMode == 31 || conversionMode == 32 || conversionMode == 33 || conversionMode == 34)
                    strErrMsg = StringTable.StringAt548();

                MessageBox.Show(strErrMsg, MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                ResetControlState();

                return false;
            }

            // The target folder name is taken from outputPathBox as typed, without trimming.
            string strFolderName = outputPathBox.Text;

            try
            {
                ReportStatusMessage(-1);

                string strDomain = string.Empty;
                string strLoginName;

                // strDomain is the suffix added to a user name that does not already contain it:
                // StringAt551 for modes 22 and 28, StringAt553 for mode 24, and the aj value for
                // modes 29 to 34.
                if (conversionMode == 22 || conversionMode == 28)
                {
                    strDomain = StringTable.StringAt551();
                    strIMAP_Server = StringTable.StringAt552();
                    iIMAP_Port = 993;
                }
                else if (conversionMode == 24)
                {
                    strDomain = StringTable.StringAt553();
                    strIMAP_Server = StringTable.StringAt554();
                    iIMAP_Port = 993;
                }
                else if (conversionMode == 29)
                {
                    strDomain = StringTable.aj();
                    strIMAP_Server = StringTable.StringAt555();
                    iIMAP_Port = 993;
                }
                else if (conversionMode == 30)
                {
                    strDomain = StringTable.aj();
                    strIMAP_Server = StringTable.StringAt556();
                    iIMAP_Port = 993;
                }
                else if (conversionMode == 31 || conversionMode == 32 || conversionMode == 33 || conversionMode == 34)
                {
                    if (primaryValueBox.Text.Trim() == string.Empty || secondaryValueBox.Text.Trim() == string.Empty)
                    {
                        string strErrMsg = string.Empty;

                        if (primaryValueBox.Text.Trim() == string.Empty)
                            strErrMsg = StringTable.StringAt557();
                        else
                            strErrMsg = StringTable.StringAt558();

                        MessageBox.Show(strErrMsg, MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                        ResetControlState();

                        return false;
                    }

                    strDomain = StringTable.aj();
                    strIMAP_Server = primaryValueBox.Text;
                    int.TryParse(secondaryValueBox.Text, out iIMAP_Port);
                }

                strIMAP_UserName = userNameBox.Text;
                strIMAP_Password = passwordBox.Text;
                strLoginName = strIMAP_UserName;

                imap = new MailBee.ImapMail.Imap();

                // Unlike the Chilkat check, the MailBee connection is opened with the host and
                // port passed in the same call.
                if (imap.Connect(strIMAP_Server, iIMAP_Port))
                {
                    bool blnLoggedIn = false;

                    // The user name is lower-cased and trimmed only for this test. The login
                    // itself uses the untrimmed name, with strDomain appended when the test does
                    // not find it.
                    if (strIMAP_UserName.ToLower().Trim().Contains(strDomain))
                    {
                        blnLoggedIn = imap.Login(strLoginName, strIMAP_Password);
                    }
                    else
                    {
                        blnLoggedIn = imap.Login(strLoginName + strDomain, strIMAP_Password);
                        // The suffixed login is kept so that strIMAP_UserName, which the worker uses, matches
                        // the name that actually signed in.
                        strLoginName += strDomain;
                    }

                    if (blnLoggedIn)
                    {
                        // StringAt566 is selected before the target folder is looked up by name.
                        imap.SelectFolder(StringTable.StringAt566());

                        // An empty result from DownloadFolders is taken to mean that the target
                        // folder does not exist yet, so it is created.
                        MailBee.ImapMail.FolderCollection folders = imap.DownloadFolders(false, strParentFolder, strFolderName);

                        if (folders.Count == 0)
                        {
                            try
                            {
                                // CreateFolder returning false and CreateFolder throwing are
                                // handled the same way: both set blnFailed and lead to the
                                // prefixed name.
                                if (imap.CreateFolder(strFolderName) == false)
                                {
                                    blnFailed = true;
                                }
                            }
                            catch
                            {
                                blnFailed = true;
                            }

                            // If the prefixed name cannot be created either, blnFailed stays true
                            // and the retry below runs.
                            if (blnFailed)
                            {
                                strFolderName = StringTable.StringAt567() + strFolderName;

                                if (imap.CreateFolder(strFolderName))
                                {
                                    blnFailed = false;
                                    // When the prefixed name works, the new name is written back
                                    // to the form and b_RootLocationChanged is set, so later steps use the same
                                    // folder. For example, a target "Mail" becomes the StringAt567
                                    // prefix followed by "Mail".
                                    SetFolderText(strFolderName);
                                    b_RootLocationChanged = true;
                                }
                            }
                        }

                        if (blnFailed == false)
                            strIMAP_UserName = strLoginName;
                    }
                    else
                    {
                        blnFailed = true;
                    }

                    imap.Disconnect();
                }
            }
            catch (System.Exception)
            {
                blnFailed = true;
            }

            // The retry logs in with strIMAP_UserName. This is the suffixed name only if the first attempt
            // succeeded, so after a failed first login it is the raw entry. For modes other than
            // 29 and 30 it retries the same host.
            if (blnFailed)
            {
                if (conversionMode == 29)
                {
                    strIMAP_Server = StringTable.StringAt568();
                    iIMAP_Port = 993;
                }
                else if (conversionMode == 30)
                {
                    strIMAP_Server = StringTable.StringAt559();
                    iIMAP_Port = 993;
                }

                // The flag is cleared so that only the outcome of the retry counts from here on.
                blnFailed = false;

                try
                {
                    // strFolderName is read from outputPathBox again, so the StringAt567 prefix
                    // from the previous attempt is not applied a second time.
                    strFolderName = outputPathBox.Text;

                    imap = new MailBee.ImapMail.Imap();

                    if (imap.Connect(strIMAP_Server, iIMAP_Port))
                    {
                        if (imap.Login(strIMAP_UserName, strIMAP_Password))
                        {
                            imap.SelectFolder(StringTable.StringAt566());

                            MailBee.ImapMail.FolderCollection folders = imap.DownloadFolders(false, strParentFolder, strFolderName);

                            if (folders.Count == 0)
                            {
                                try
                                {
                                    if (imap.CreateFolder(strFolderName) == false)
                                    {
                                        blnFailed = true;
                                    }
                                }
                                catch
                                {
                                    blnFailed = true;
                                }

                                if (blnFailed)
                                {
                                    strFolderName = StringTable.StringAt567() + strFolderName;

                                    if (imap.CreateFolder(strFolderName))
                                    {
                                        blnFailed = false;
                                        SetFolderText(strFolderName);
                                        b_RootLocationChanged = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            blnFailed = true;
                        }

                        imap.Disconnect();
                    }
                }
                catch
                {
                    blnFailed = true;
                }
            }

            // The third attempt runs only in mode 30 and only when the retry failed as well; its
            // host is StringAt560 on port 993.
            if (blnFailed && conversionMode == 30)
            {
                strIMAP_Server = StringTable.StringAt560();
                iIMAP_Port = 993;

                blnFailed = false;

                try
                {
                    strFolderName = outputPathBox.Text;

                    imap = new MailBee.ImapMail.Imap();

                    if (imap.Connect(strIMAP_Server, iIMAP_Port))
                    {
                        if (imap.Login(strIMAP_UserName, strIMAP_Password))
                        {
                            imap.SelectFolder(StringTable.StringAt566());

                            MailBee.ImapMail.FolderCollection folders = imap.DownloadFolders(false, strParentFolder, strFolderName);

                            if (folders.Count == 0)
                            {
                                try
                                {
                                    if (imap.CreateFolder(strFolderName) == false)
                                    {
                                        blnFailed = true;
                                    }
                                }
                                catch
                                {
                                    blnFailed = true;
                                }

                                if (blnFailed)
                                {
                                    strFolderName = StringTable.StringAt567() + strFolderName;

                                    if (imap.CreateFolder(strFolderName))
                                    {
                                        blnFailed = false;
                                        SetFolderText(strFolderName);
                                        b_RootLocationChanged = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            blnFailed = true;
                        }

                        imap.Disconnect();
                    }
                }
                catch
                {
                    blnFailed = true;
                }
            }

            // True means that a login succeeded and the target folder exists or was created on the
            // host now held in strIMAP_Server.
            return blnFailed == false;
        }

        /// <summary>
        /// For modes 22 and 28 with hide-details checked, it signs in through Google OAuth and
        /// starts the export once a token has come. Otherwise it tries MailBee first (i_TransferEngine =
        /// 1) and then Aspose IMAP (i_TransferEngine = 0), and sets the target folder up the same way.
        /// </summary>
        public void GmailOption()
        {
            if ((conversionMode == 22 || conversionMode == 28) && hideDetailsCheckBox.Checked)
            {
                try
                {
                    // gmailAccounts is emptied first, so it holds only the account signed in
                    // during this run.
                    gmailAccounts.Clear();

                    // The OAuth path needs only the user name; the password is not checked here.
                    if (userNameBox.Text.Trim() == string.Empty)
                    {
                        string strErrMsg = string.Empty;

                        if (conversionMode == 22)
                            strErrMsg = StringTable.StringAt543();
                        else if (conversionMode == 28)
                            strErrMsg = StringTable.StringAt569();

                        MessageBox.Show(strErrMsg, MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                        ResetControlState();

                        return;
                    }

                    ReportStatusMessage(-1);

                    string strAuthToken = string.Empty;

                    // The token folder under strInstallationPath is created when it is missing,
                    // and its path is passed as the last argument to CreateGmailService.
                    if (Directory.Exists(strInstallationPath + StringTable.StringAt570()) == false)
                    {
                        Directory.CreateDirectory(strInstallationPath + StringTable.StringAt570());
                    }

                    // strAuthToken and gmailCredential are passed by ref and filled by the
                    // authorizer. gmailService keeps the service it returns.
                    gmailService = Stubs.GmailAuthorizer.CreateGmailService(gmailApplicationName, gmailClientId, gmailClientSecret, gmailUnusedArgument1, userNameBox.Text, strInstallationPath, gmailUnusedArgument3, ref strAuthToken, ref gmailCredential, strInstallationPath + StringTable.StringAt570());

                    // An empty token means the sign-in failed: it gets the catch's message and reset below, and no
                    // export thread is started.
                    if (strAuthToken.Length > 0)
                    {
                        // The token is kept in gmailAccessToken for the export that
                        // StartExportThread starts next.
                        gmailAccessToken = strAuthToken;

                        string strUser = userNameBox.Text;

                        // A name without '@' gets the StringAt551 suffix, so gmailAccounts and strIMAP_UserName always hold
                        // a full address.
                        if (strUser.IndexOf('@') == -1)
                        {
                            gmailAccounts.Add(userNameBox.Text + StringTable.StringAt551());
                            strIMAP_UserName = userNameBox.Text + StringTable.StringAt551();
                        }
                        else
                        {
                            gmailAccounts.Add(userNameBox.Text);
                            strIMAP_UserName = userNameBox.Text;
                        }
                    }
                    else
                    {
                        MessageBox.Show(StringTable.StringAt542(), MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                        ResetControlState();

                        return;
                    }
                }
                catch
                {
                    MessageBox.Show(StringTable.StringAt542(), MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    ResetControlState();

                    return;
                }

                // Only a non-empty token gets this far. i_TransferEngine is not assigned on the
                // OAuth path.
                StartExportThread();
            }
            else
            {
                // A successful MailBee check selects engine 1, and the export starts with the host
                // and login name that TestImapConnection left in the shared fields.
                if (TestImapConnection())
                {
                    i_TransferEngine = 1;
                    StartExportThread();
                }
                else
                {
                    // Engine 0 is set before any check, so i_TransferEngine is 0 even when this
                    // branch returns early or fails.
                    Aspose.Email.Clients.Imap.ImapClient client = null;
                    i_TransferEngine = 0;

                    try
                    {
                        // An empty field has been warned of, and the form reset, by TestImapConnection.
                        if (userNameBox.Text.Trim() == string.Empty || passwordBox.Text.Trim() == string.Empty)
                        {
                            return;
                        }

                        // As in TestImapConnection, the folder name comes from outputPathBox
                        // without trimming.
                        string strFolderName = outputPathBox.Text;

                        try
                        {
                            ReportStatusMessage(-1);

                            string strDomain = string.Empty;
                            string strLoginName;

                            // Same host, port and suffix table as TestImapConnection, chosen again
                            // here because the Aspose attempt starts from the raw user name.
                            if (conversionMode == 22 || conversionMode == 28)
                            {
                                strDomain = StringTable.StringAt551();
                                strIMAP_Server = StringTable.StringAt552();
                                iIMAP_Port = 993;
                            }
                            else if (conversionMode == 24)
                            {
                                strDomain = StringTable.StringAt553();
                                strIMAP_Server = StringTable.StringAt554();
                                iIMAP_Port = 993;
                            }
                            else if (conversionMode == 29)
                            {
                                strDomain = StringTable.aj();
                                strIMAP_Server = StringTable.StringAt555();
                                iIMAP_Port = 993;
                            }
                            else if (conversionMode == 30)
                            {
                                strDomain = StringTable.aj();
                                strIMAP_Server = StringTable.StringAt556();
                                iIMAP_Port = 993;
                            }
                            else if (conversionMode == 31 || conversionMode == 32 || conversionMode == 33 || conversionMode == 34)
                            {
                                // As above, TestImapConnection has warned of an empty server or port.
                                if (primaryValueBox.Text.Trim() == string.Empty || secondaryValueBox.Text.Trim() == string.Empty)
                                {
                                    return;
                                }

                                strDomain = StringTable.aj();
                                strIMAP_Server = primaryValueBox.Text;
                                int.TryParse(secondaryValueBox.Text, out iIMAP_Port);
                            }

                            strIMAP_UserName = userNameBox.Text;
                            strIMAP_Password = passwordBox.Text;
                            strLoginName = strIMAP_UserName;

                            // A user name that lacks the suffix is signed in with it, and
                            // strLoginName keeps the suffixed form so strIMAP_UserName can take it
                            // on success.
                            if (strIMAP_UserName.ToLower().Trim().Contains(strDomain))
                            {
                                client = new Aspose.Email.Clients.Imap.ImapClient(strIMAP_Server, iIMAP_Port, strLoginName, strIMAP_Password);
                            }
                            else
                            {
                                client = new Aspose.Email.Clients.Imap.ImapClient(strIMAP_Server, iIMAP_Port, strLoginName + strDomain, strIMAP_Password);
                                strLoginName += strDomain;
                            }

                            // Timeout is in milliseconds: 40000 gives the first attempt 40
                            // seconds, and the retries below use 15000, that is 15 seconds.
                            client.Timeout = 40000;

                            // GetFolderInfo on StringAt571 comes before the folder check. An
                            // exception from it, as from any other call in this block, moves on to
                            // the retry.
                            client.GetFolderInfo(StringTable.StringAt571());

                            // When the folder is missing and cannot be created, the prefixed name
                            // is tried. If that throws too, the exception leaves this block and
                            // the retry runs.
                            if (client.ExistFolder(strFolderName) == false)
                            {
                                try
                                {
                                    client.CreateFolder(strFolderName);
                                }
                                catch
                                {
                                    strFolderName = StringTable.StringAt567() + strFolderName;
                                    client.CreateFolder(strFolderName);
                                    SetFolderText(strFolderName);
                                    b_RootLocationChanged = true;
                                }
                            }

                            client.Dispose();

                            // Reached only when every step succeeded, so the suffixed name is
                            // stored only for a working sign-in.
                            strIMAP_UserName = strLoginName;
                        }
                        catch (System.Exception)
                        {
                            // The retry switches host only for modes 29 and 30, and it logs in
                            // with strIMAP_UserName, which here still holds the raw entry set
                            // above rather than the suffixed name.
                            if (conversionMode == 29)
                            {
                                strIMAP_Server = StringTable.StringAt568();
                                iIMAP_Port = 993;
                            }
                            else if (conversionMode == 30)
                            {
                                strIMAP_Server = StringTable.StringAt559();
                                iIMAP_Port = 993;
                            }

                            try
                            {
                                strFolderName = outputPathBox.Text;

                                client.Dispose();

                                // A new client is built for the retry, and the previous one is
                                // disposed first so two connections are not held at once.
                                client = new Aspose.Email.Clients.Imap.ImapClient(strIMAP_Server, iIMAP_Port, strIMAP_UserName, strIMAP_Password);
                                client.Timeout = 15000;

                                client.GetFolderInfo(StringTable.StringAt571());

                                if (client.ExistFolder(strFolderName) == false)
                                {
                                    try
                                    {
                                        client.CreateFolder(strFolderName);
                                    }
                                    catch
                                    {
                                        strFolderName = StringTable.StringAt567() + strFolderName;
                                        client.CreateFolder(strFolderName);
                                        SetFolderText(strFolderName);
                                        b_RootLocationChanged = true;
                                    }
                                }

                                client.Dispose();
                            }
                            catch
                            {
                                // Modes other than 30 stop after the retry with their
                                // mode-specific message and a reset. Mode 30 goes on to a third
                                // host.
                                if (conversionMode != 30)
                                {
                                    client?.Dispose();

                                    MessageBoxButtons intButton = MessageBoxButtons.OK;

                                    if (conversionMode == 22 || conversionMode == 28)
                                    {
                                        MessageBox.Show(StringTable.StringAt561(), MessageBoxTitle, intButton, MessageBoxIcon.Warning);
                                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(StringTable.StringAt562()));
                                    }
                                    else if (conversionMode == 24)
                                    {
                                        MessageBox.Show(StringTable.StringAt563(), MessageBoxTitle, intButton, MessageBoxIcon.Warning);
                                        System.Diagnostics.Process.Start(StringTable.StringAt564());
                                    }
                                    else if (conversionMode == 29 || conversionMode == 30 || conversionMode == 31 || conversionMode == 32 || conversionMode == 33 || conversionMode == 34)
                                    {
                                        MessageBox.Show(StringTable.StringAt565(), MessageBoxTitle, intButton, MessageBoxIcon.Warning);
                                    }

                                    ResetControlState();

                                    return;
                                }

                                // Last attempt for mode 30 on StringAt560, port 993, using the
                                // same raw user name and a 15-second timeout.
                                strIMAP_Server = StringTable.StringAt560();
                                iIMAP_Port = 993;

                                try
                                {
                                    strFolderName = outputPathBox.Text;

                                    client.Dispose();

                                    client = new Aspose.Email.Clients.Imap.ImapClient(strIMAP_Server, iIMAP_Port, strIMAP_UserName, strIMAP_Password);
                                    client.Timeout = 15000;

                                    client.GetFolderInfo(StringTable.StringAt571());

                                    if (client.ExistFolder(strFolderName) == false)
                                    {
                                        try
                                        {
                                            client.CreateFolder(strFolderName);
                                        }
                                        catch
                                        {
                                            strFolderName = StringTable.StringAt567() + strFolderName;
                                            client.CreateFolder(strFolderName);
                                            SetFolderText(strFolderName);
                                            b_RootLocationChanged = true;
                                        }
                                    }

                                    client.Dispose();
                                }
                                catch
                                {
                                    // A failure here ends mode 30 with StringAt565; the messages
                                    // for the other modes are part of the same shared block.
                                    client?.Dispose();

                                    MessageBoxButtons intButton = MessageBoxButtons.OK;

                                    if (conversionMode == 22 || conversionMode == 28)
                                    {
                                        MessageBox.Show(StringTable.StringAt561(), MessageBoxTitle, intButton, MessageBoxIcon.Warning);
                                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(StringTable.StringAt562()));
                                    }
                                    else if (conversionMode == 24)
                                    {
                                        MessageBox.Show(StringTable.StringAt563(), MessageBoxTitle, intButton, MessageBoxIcon.Warning);
                                        System.Diagnostics.Process.Start(StringTable.StringAt564());
                                    }
                                    else if (conversionMode == 29 || conversionMode == 30 || conversionMode == 31 || conversionMode == 32 || conversionMode == 33 || conversionMode == 34)
                                    {
                                        MessageBox.Show(StringTable.StringAt565(), MessageBoxTitle, intButton, MessageBoxIcon.Warning);
                                    }

                                    ResetControlState();

                                    return;
                                }
                            }
                        }

                        // Reached when one of the Aspose attempts set the folder up; the export
                        // runs with engine 0 and the host of that attempt.
                        StartExportThread();
                    }
                    catch (System.Exception)
                    {
                        // Catches exceptions outside the inner attempts, with the general
                        // StringAt542 message and a reset.
                        string strErrMsg = StringTable.StringAt542();

                        MessageBox.Show(strErrMsg, MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                        ResetControlState();
                    }
                }
            }
        }

        /// <summary>
        /// Starts ConvertMailboxFiles after IMAPOption has checked the login, marshalling to the UI
        /// thread when called from a worker. It locks both server fields along with the
        /// credentials, so host and port cannot change during the run.
        /// </summary>
        private void StartImportThread()
        {
            try
            {
                if (sourceFolderOption.InvokeRequired)
                {
                    ImportStartHandler invoker = new ImportStartHandler(this.StartImportThread);
                    this.Invoke(invoker);
                }
                else
                {
                    actionButton.Enabled = true;
                    // The import uses the same worker method as StartExportThread; what that
                    // worker does is decided by the fields set during sign-in.
                    workerThread = new Thread(new ThreadStart(ConvertMailboxFiles));
                    if (workerThread != null)
                    {
                        actionButton.Text = StringTable.Bb();
                        browseButton.Enabled = false;
                        userNameBox.Enabled = false;
                        passwordBox.Enabled = false;
                        primaryValueBox.Enabled = false;
                        secondaryValueBox.Enabled = false;
                    }
                    // Start returns immediately. If creating or starting the thread throws, the
                    // catch resets the form without a message.
                    workerThread.Start();
                }
            }
            catch
            {
                ResetControlState();
            }
        }

        /// <summary>
        /// Starts ConvertMailboxFiles after the Gmail or IMAP export setup. The worker reads strIMAP_Server,
        /// iIMAP_Port, strIMAP_UserName, strIMAP_Password and i_TransferEngine, so these must be set before this call.
        /// </summary>
        private void StartExportThread()
        {
            try
            {
                if (sourceFolderOption.InvokeRequired)
                {
                    ExportStartHandler invoker = new ExportStartHandler(this.StartExportThread);
                    this.Invoke(invoker);
                }
                else
                {
                    // The action button stays enabled with the Bb label while the export worker
                    // runs; ResetControlState restores the idle label.
                    actionButton.Enabled = true;
                    workerThread = new Thread(new ThreadStart(ConvertMailboxFiles));
                    if (workerThread != null)
                    {
                        actionButton.Text = StringTable.Bb();
                        browseButton.Enabled = false;
                        userNameBox.Enabled = false;
                        passwordBox.Enabled = false;
                        primaryValueBox.Enabled = false;
                        secondaryValueBox.Enabled = false;
                    }
                    // If starting the thread throws, the catch resets the form without a message,
                    // and the fields set during sign-in keep their values.
                    workerThread.Start();
                }
            }
            catch
            {
                ResetControlState();
            }
        }
    }
}
