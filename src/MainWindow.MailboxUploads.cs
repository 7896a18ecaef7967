/*
 * Runs the conversion and upload stage of the main window. A handler with a BackgroundWorker
 * DoWork signature picks a route from conversionMode. Two UI handlers prepare the output path and
 * the format list, and a helper builds per-message file names. Three loops walk srcMboxFiles and
 * put each source into a Domino database, an IMAP folder or an Exchange folder. Each loop pairs
 * srcMboxFiles with srchItemDB by index, passes the per-file work to ReadFolderStructure with a
 * mode code (10, 21 or 11), and reads shared fields such as cancelRequested, outputPathBox.Text,
 * strSourceDirectory and IncludeAllFiles. When a loop reaches its end it writes log lines, calls
 * ResetControlState and shows a completion or cancellation message.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.Threading;

using Aspose.Email.Clients;
using Aspose.Email;

using Aspose.Email.Clients.Imap;
using Aspose.Email.Clients.Pop3;
using Aspose.Email.Clients.Smtp;

using Aspose.Email.Mapi;

using Microsoft.Graph;
using Microsoft.Identity.Client;
using Microsoft.Graph.Models;

using App.Strings;

namespace WelneLix
{
    public partial class MainWindow : System.Windows.Forms.Form
    {
        #region  RunConversion starts the Main Conversion process...

        /// <summary>
        /// Only chooses which handler runs, from conversionMode; nothing here reads or sets
        /// e.Result. Modes 22, 24 and 28 to 34 take the IMAP-style route, 23 and 25 the
        /// target-mailbox connection, and 26 and 27 the Exchange server route. Any other mode does
        /// nothing. An exception from any chosen handler is swallowed by the empty catch, so it
        /// never reaches the worker's completion handling.
        /// </summary>
        private void RunConversion(object sender, DoWorkEventArgs e)
        {
            try
            {
                #region Conversion Process...
                
                if (conversionMode == 22 || conversionMode == 24 || conversionMode == 28 ||
                    conversionMode == 29 || conversionMode == 30 || conversionMode == 31 ||
                    conversionMode == 32 || conversionMode == 33 || conversionMode == 34)
                {
                    // detailsCheckBox is the only switch between the two handlers here: with it
                    // cleared, GmailOption runs even for the generic modes 29 to 34.
                    if (detailsCheckBox.Checked == false)
                    {
                        this.GmailOption();
                    }
                    else
                    {
                        this.IMAPOption();
                    }
                }
                else
                {
                    // Modes 23 and 25 are also the ones ConvertExchangeMailboxes tests together
                    // with chxAdvanceSetting.
                    if (conversionMode == 23 || conversionMode == 25)
                    {
                        this.ConnectTargetMailbox();
                    }
                    else if (conversionMode == 26 || conversionMode == 27)
                    {
                        this.ExchangeServerOption();
                    }
                }

                #endregion

            }
            catch
            {

            }
        }
        #endregion

        #region  SelectOutputLocation event for user to select the destination path

        /// <summary>
        /// Chooses the output location in one of two ways set by conversionMode. Modes 0 and 15
        /// write a single file picked with SaveDialog. Every other mode gets a new time-stamped
        /// folder inside the folder picked with folderDialog. The suggested name is always
        /// exportName, then StringTable.Underscore(), then the current time formatted with
        /// OutputDateFormat(). Cancelling either dialog leaves outputPathBox and selectedFormat as
        /// they were.
        /// </summary>
        private void SelectOutputLocation(object sender, EventArgs e)
        {
            if (conversionMode != 0 && conversionMode != 15)
            {
                if (folderDialog.ShowDialog() == DialogResult.OK)
                {
                    string strDate = System.DateTime.Now.ToString(StringTable.OutputDateFormat());

                    string strDestDirPath = folderDialog.SelectedPath;
                    // For example, picking folder D with exportName Mail gives D + PathSeparator()
                    // + Mail + Underscore() + the formatted time. That full path, not the picked
                    // folder, is what gets created below.
                    strDestDirPath = strDestDirPath + StringTable.PathSeparator() + exportName + StringTable.Underscore() + strDate;

                    // Modes 18 and 19 make two things from that path: an empty file at the path
                    // itself, and a directory at the same path plus ReportsFolderSuffix().
                    // File.Create's stream is closed at once so the file is not held open.
                    // currentMboxPath and outputPathBox end up holding the directory path, not the
                    // file path.
                    if (conversionMode == 18 || conversionMode == 19)
                    {
                        currentMboxPath = strDestDirPath;
                        System.IO.File.Create(currentMboxPath).Close();

                        currentMboxPath = strDestDirPath + StringTable.ReportsFolderSuffix();
                        System.IO.Directory.CreateDirectory(currentMboxPath);

                        outputPathBox.Text = currentMboxPath;
                    }
                    else
                    {
                        // Create the output directory...
                        System.IO.DirectoryInfo di = System.IO.Directory.CreateDirectory(strDestDirPath);

                        // Directory.CreateDirectory returns the existing directory without error
                        // when it is already there, so picking the same place again within one
                        // timestamp value reuses that folder.
                        outputPathBox.Text = strDestDirPath;

                        selectedFormat = StringTable.FolderFormat();
                    }

                    // This second test for modes 18 and 19 runs after outputPathBox was set above,
                    // so defaultOutputRoot receives the reports directory path. It also sets
                    // selectedFormat, which the first branch for these modes does not.
                    if (conversionMode == 18 || conversionMode == 19)
                    {
                        defaultOutputRoot = outputPathBox.Text;
                        selectedFormat = StringTable.FolderFormat();
                    }
                }
            }
            else
            {
                if (conversionMode == 0)
                {
                    string strDate = System.DateTime.Now.ToString(StringTable.OutputDateFormat());

                    string strFileName = exportName + StringTable.Underscore() + strDate;
                    // The generated name is put into SaveDialog before it opens and again after
                    // OK, because FileName holds the full chosen path after OK. The next open then
                    // suggests the generated name again instead of the last chosen path.
                    SaveDialog.FileName = strFileName;

                    if (SaveDialog.ShowDialog() == DialogResult.OK)
                    {
                        outputPathBox.Text = SaveDialog.FileName;
                        SaveDialog.FileName = strFileName;

                        selectedFormat = StringTable.FileFormat();
                    }
                }
                else if (conversionMode == 15)
                {
                    string strDate = System.DateTime.Now.ToString(StringTable.OutputDateFormat());

                    string strFileName = exportName + StringTable.Underscore() + strDate;
                    SaveDialog.FileName = strFileName;
                    // Mode 15 also sets the dialog's Filter to StringAt490(). Unlike mode 0, it
                    // does not put the generated name back after OK, so both the Filter and the
                    // chosen path stay on SaveDialog for later opens.
                    SaveDialog.Filter = StringTable.StringAt490();

                    if (SaveDialog.ShowDialog() == DialogResult.OK)
                    {
                        outputPathBox.Text = SaveDialog.FileName;

                        selectedFormat = StringTable.FileFormat();
                    }
                }
            }
        }
        #endregion

        #region  ResetOptions restores the default settings

        /// <summary>
        /// Puts the window back to its file-output start state (conversionMode 0) and trims
        /// formatComboBox for the platform. It always returns true. Everything except the final
        /// suffix reset sits in a try with an empty catch. An exception part-way, for example from
        /// RemoveAt on a list that is too short, silently skips the remaining steps in the try, and
        /// suffixComboBox is reset either way.
        /// </summary>
        private bool ResetOptions()
        {
            try
            {
                // set some settings and default values...
                exportName = StringTable.DefaultExportName();
                
                // The custom export name is used only when all three hold: filtering is enabled,
                // customNameCheck is ticked and customNameBox is not empty. Otherwise
                // DefaultExportName() stays.
                if (filterEnabledCheck.Checked)
                {
                    if (customNameCheck.Checked)
                    {
                        if (customNameBox.Text.Length > 0)
                        {
                            exportName = customNameBox.Text;
                        }
                    }
                }
                
                // iSelectedIndex is reset together with fileNamingComboBox to 0, which makes
                // BuildMessageFileName use its subject-then-date pattern.
                fileNamingComboBox.SelectedIndex = 0;
                iSelectedIndex = 0;
                folderComboBox.SelectedIndex = 0;
                formatComboBox.SelectedIndex = 0;
                conversionMode = 0;
                encodingComboBox.SelectedIndex = 0;
                folderComboBox.Enabled = false;
                folderComboBox.Visible = false;
                folderLabel.Visible = false;

                outputPathBox.Text = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                SaveDialog.InitialDirectory = outputPathBox.Text;

                selectedFormat = StringTable.FileFormat();
                string strDate = System.DateTime.Now.ToString(StringTable.OutputDateFormat());
                string strFileName = exportName + StringTable.Underscore() + strDate;
                SaveDialog.FileName = strFileName;

                // The default output is a file on the desktop: desktop + PathSeparator() +
                // exportName + Underscore() + timestamp + StringAt475(). SaveDialog gets the
                // desktop as its folder and the bare name without StringAt475(), so the box and
                // the dialog hold different forms of the same name.
                outputPathBox.Text = outputPathBox.Text + StringTable.PathSeparator() + strFileName + StringTable.StringAt475();

                CreatePstPerFileCheckBox.Visible = true;
                CreatePstPerFileCheckBox.Enabled = true;

                AppendSuffixCheckBox.Enabled = true;
                suffixComboBox.Enabled = true;

                extraOptionCheck.Enabled = false;

                // Items are removed by repeating RemoveAt at one fixed index, and each removal
                // shifts the later items down. Ten calls at 25 drop the items originally at 25 to
                // 34. The 21 calls at 14 in the 64-bit branch drop the items originally at 14 to
                // 34. Both branches need at least 35 items. A 32-bit system with the full version
                // keeps every item.
                if (is32BitOS == true && isFullVersion == false)
                {
                    formatComboBox.Items.RemoveAt(25);
                    formatComboBox.Items.RemoveAt(25);
                    formatComboBox.Items.RemoveAt(25);
                    formatComboBox.Items.RemoveAt(25);
                    formatComboBox.Items.RemoveAt(25);
                    formatComboBox.Items.RemoveAt(25);
                    formatComboBox.Items.RemoveAt(25);
                    formatComboBox.Items.RemoveAt(25);
                    formatComboBox.Items.RemoveAt(25);
                    formatComboBox.Items.RemoveAt(25);
                }
                else if (is32BitOS == false)
                {
                    formatComboBox.Items.RemoveAt(14);
                    formatComboBox.Items.RemoveAt(14);
                    formatComboBox.Items.RemoveAt(14);
                    formatComboBox.Items.RemoveAt(14);
                    formatComboBox.Items.RemoveAt(14);
                    formatComboBox.Items.RemoveAt(14);
                    formatComboBox.Items.RemoveAt(14);
                    formatComboBox.Items.RemoveAt(14);
                    formatComboBox.Items.RemoveAt(14);
                    formatComboBox.Items.RemoveAt(14);
                    formatComboBox.Items.RemoveAt(14);
                    formatComboBox.Items.RemoveAt(14);
                    formatComboBox.Items.RemoveAt(14);
                    formatComboBox.Items.RemoveAt(14);
                    formatComboBox.Items.RemoveAt(14);
                    formatComboBox.Items.RemoveAt(14);
                    formatComboBox.Items.RemoveAt(14);
                    formatComboBox.Items.RemoveAt(14);
                    formatComboBox.Items.RemoveAt(14);
                    formatComboBox.Items.RemoveAt(14);
                    formatComboBox.Items.RemoveAt(14);
                }
            }
            catch
            {
            }
            
            // This runs outside the try, so the suffix selection is reset even when a step above
            // threw. Setting SelectedIndex 0 still throws if suffixComboBox has no items.
            suffixComboBox.SelectedIndex = 0;

            return true;
        }
        #endregion

        #region BuildMessageFileName and ConvertNotesDatabases

        /// <summary>
        /// Builds a name string for one message from its subject, sender and date, laid out by
        /// iSelectedIndex. Subject and sender come from message. The date comes from
        /// mailmsg.DeliveryTime, or from message.Date if that read throws, for instance when
        /// mailmsg is null. A null subject or sender only leaves that part empty. message must not
        /// be null when the date fallback runs, because that catch has no guard. An iSelectedIndex
        /// outside 0 to 9 returns an empty string.
        /// </summary>
        private string BuildMessageFileName(Aspose.Email.Mapi.MapiMessage mailmsg, Aspose.Email.MailMessage message, int iMailMessageCount)
        {
            string strConversionFileName = string.Empty;

            string subject = string.Empty;
            string sender = string.Empty;
            string strDay = string.Empty, strMonth = string.Empty, strYear = string.Empty;
            string strHours = string.Empty, strMinutes = string.Empty, strSeconds = string.Empty;

            // Subject...
            try
            {
                // After trimming, each of : * ? > < | " \ / tab and newline becomes an underscore.
                // For example, subject " Re: plan? " becomes "Re_ plan_". A null Subject throws on
                // ToString, and the catch leaves subject empty.
                if (message.Subject.ToString().Length > 0)
                {
                    subject = message.Subject.ToString();
                    subject = subject.Trim();
                    subject = subject.Replace(':', '_');
                    subject = subject.Replace('*', '_');
                    subject = subject.Replace('?', '_');
                    subject = subject.Replace('>', '_');
                    subject = subject.Replace('<', '_');
                    subject = subject.Replace('|', '_');
                    subject = subject.Replace('"', '_');
                    subject = subject.Replace('\\', '_');
                    subject = subject.Replace('/', '_');
                    subject = subject.Replace('\t', '_');
                    subject = subject.Replace('\n', '_');
                }
            }
            catch
            {
            }

            // Sender...
            try
            {
                // The sender text from message.From gets the same clean-up. If From is null the
                // call throws, the catch swallows it and the sender part stays empty. Patterns
                // that begin with the sender then begin with the separator.
                if (message.From.ToString().Length > 0)
                {
                    sender = message.From.ToString();
                    sender = sender.Trim();
                    sender = sender.Replace(':', '_');
                    sender = sender.Replace('*', '_');
                    sender = sender.Replace('?', '_');
                    sender = sender.Replace('>', '_');
                    sender = sender.Replace('<', '_');
                    sender = sender.Replace('|', '_');
                    sender = sender.Replace('"', '_');
                    sender = sender.Replace('\\', '_');
                    sender = sender.Replace('/', '_');
                    sender = sender.Replace('\t', '_');
                    sender = sender.Replace('\n', '_');
                }
            }
            catch
            {
            }

            // Fetch the Date-time...
            try
            {
                // Parts use int.ToString() with no zero padding. A delivery time of 5 March 2024,
                // 09:07:02 gives "5", "3", "2024", "9", "7" and "2".
                strDay = mailmsg.DeliveryTime.Day.ToString();
                strMonth = mailmsg.DeliveryTime.Month.ToString();
                strYear = mailmsg.DeliveryTime.Year.ToString();

                strHours = mailmsg.DeliveryTime.Hour.ToString();
                strMinutes = mailmsg.DeliveryTime.Minute.ToString();
                strSeconds = mailmsg.DeliveryTime.Second.ToString();
            }
            catch
            {
                // The fallback re-reads all six parts from message.Date, overwriting any parts
                // already taken from DeliveryTime.
                strDay = message.Date.Day.ToString();
                strMonth = message.Date.Month.ToString();
                strYear = message.Date.Year.ToString();

                strHours = message.Date.Hour.ToString();
                strMinutes = message.Date.Minute.ToString();
                strSeconds = message.Date.Second.ToString();
            }

            if (iSelectedIndex == 0)
            {
                strConversionFileName = subject + StringTable.Underscore() + strDay + StringTable.Period() +
                    strMonth + StringTable.Period() + strYear;
            }
            else if (iSelectedIndex == 1)
            {
                strConversionFileName = sender + StringTable.Underscore() + subject + StringTable.Underscore() +
                    strYear + StringTable.Period() + strMonth + StringTable.Period() + strDay;
            }
            else if (iSelectedIndex == 2)
            {
                strConversionFileName = sender + StringTable.Underscore() + subject + StringTable.Underscore() +
                    strDay + StringTable.Period() +
                    strMonth + StringTable.Period() + strYear;
            }
            else if (iSelectedIndex == 3)
            {
                // Index 3 puts the date first (5, 3, 2024 joined by Period()), then Underscore(),
                // sender, Underscore() and subject.
                strConversionFileName = strDay + StringTable.Period() +
                    strMonth + StringTable.Period() + strYear + StringTable.Underscore() +
                    sender + StringTable.Underscore() + subject;
            }
            else if (iSelectedIndex == 4)
            {
                // Index 4 is the only pattern with seconds. It writes 2024, 3 and 5 joined by
                // Period(), then DateTimeSeparator(), then 9, 7 and 2 each followed by
                // Underscore(), then sender, Underscore() and subject.
                strConversionFileName = strYear + StringTable.Period() +
                    strMonth + StringTable.Period() + strDay + StringTable.DateTimeSeparator() +
                    strHours + StringTable.Underscore() +
                    strMinutes + StringTable.Underscore() + strSeconds + StringTable.Underscore() +
                    sender + StringTable.Underscore() + subject;
            }
            else if (iSelectedIndex == 5)
            {
                // Indexes 5 and 6 join hours and minutes with no separator between them, so 09:07
                // gives 97 and 19:45 gives 1945.
                strConversionFileName = strYear + StringTable.Period() +
                   strMonth + StringTable.Period() + strDay + StringTable.Period() +
                   strHours + strMinutes;
            }
            else if (iSelectedIndex == 6)
            {
                strConversionFileName = sender + StringTable.Underscore() +
                    strYear + StringTable.Period() + strMonth + StringTable.Period() +
                    strDay + StringTable.Period() +
                    strHours + strMinutes;
            }
            else if (iSelectedIndex == 7)
            {
                // Index 7 is month-first (3, 5, 2024) and ends with the sender after the subject.
                strConversionFileName = strMonth + StringTable.Period() + strDay + StringTable.Period() +
                    strYear + StringTable.Underscore() + subject + StringTable.Underscore() +
                    sender;
            }
            else if (iSelectedIndex == 8)
            {
                strConversionFileName = strYear + StringTable.Period() +
                    strMonth + StringTable.Period() + strDay + StringTable.Underscore() +
                    sender + StringTable.Underscore() + subject;
            }
            else if (iSelectedIndex == 9)
            {
                // Index 9 ignores the message and uses the count passed in. Names only differ if
                // the caller passes a different iMailMessageCount for each message.
                strConversionFileName = iMailMessageCount.ToString();
            }
            return strConversionFileName;
        }

        /// <summary>
        /// Writes each source in srcMboxFiles into a Domino database through a
        /// Domino.NotesSessionClass session. The session's NotesVersion yields a short tag that
        /// picks the template database. For each file it creates or reuses a database from that
        /// template, grants the StringAt578() entry reader access, and calls ReadFolderStructure
        /// with mode 10. If the session cannot start, StringAt573() is shown and the method
        /// returns. A failure in the shared-database setup skips only that file. Any other per-file
        /// failure shows StringAt579() and stops the loop.
        /// </summary>
        private void ConvertNotesDatabases()
        {
            try
            {
                String strItemDbName = String.Empty;
                String strNotesVersion = String.Empty;

                try
                {
                    ReportStatusMessage(-1);

                    notesSession = new Domino.NotesSessionClass();
                    notesSession.Initialize(StringTable.EmptyText());

                    // The version text, with StringAt572() removed, is cut to its first three
                    // characters. Substring(0, 3) throws when fewer remain; that lands in the
                    // catch below and ends the run as if the session failed. The three characters,
                    // minus MailboxSeparator() and VersionSuffix(), become strItemDbName, which
                    // only names the template file further down.
                    strNotesVersion = notesSession.NotesVersion;
                    strNotesVersion = strNotesVersion.Replace(StringTable.StringAt572(), StringTable.EmptyText());
                    strItemDbName = strNotesVersion.Substring(0, 3);

                    if (strItemDbName.Length > 0)
                    {
                        strItemDbName = strItemDbName.Replace(StringTable.MailboxSeparator(), StringTable.EmptyText());
                        strItemDbName = strItemDbName.Replace(StringTable.VersionSuffix(), StringTable.EmptyText());
                    }
                }
                catch
                {
                    String strErrorMessageString = StringTable.StringAt573();

                    // Nothing has been converted yet, so the method shows the message, restores
                    // the controls and returns without log lines or a summary.
                    MainWindow.TopMostMessageBox.Show(strErrorMessageString, MessageBoxTitle, MessageBoxButtons.OK);

                    ResetControlState();

                    return;
                }

                int iPSTFileCount = 0;
                // The one database that the entries named after the source root share.
                Domino.NotesDatabase sess_db_root = null;
                // The index advances only at the bottom of the loop or at the explicit increment
                // in the setup catch below. Any path that uses continue must increment first, or
                // the same file would be tried again forever.
                while (iPSTFileCount < this.srcMboxFiles.Count)
                {
                    try
                    {
                        if (cancelRequested)
                        {
                            break;
                        }

                        string mboxFileName = string.Empty;
                        // mboxFileName is the text after the last directory separator. A path with
                        // no separator leaves it empty.
                        int iLastIndexPosition = srcMboxFiles[iPSTFileCount].ToString().LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                        if (iLastIndexPosition != -1)
                        {
                            mboxFileName = srcMboxFiles[iPSTFileCount].ToString().Substring(iLastIndexPosition + 1);
                        }

                        try
                        {
                            // These fields are cleared for each file so that a database from the
                            // previous file is not written to by a later one. Only the local
                            // sess_db_root carries over between files.
                            sess_doc = null;
                            sess_db_doc = null;
                            Domino.NotesDatabase sess_dbitem = null;

                            RelativeFolderPath = String.Empty;

                            // Entries from a folder tree (IncludeAllFiles), and entries whose
                            // names start with StringAt574() ignoring case, all go into one
                            // database named after the source root. Any other file gets its own
                            // database named after itself.
                            if (IncludeAllFiles || mboxFileName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                try
                                {
                                    // Prepare the filename with relative path from source directory...
                                    int RootLength = strSourceDirectory.Length;
                                    string Entry = srcMboxFiles[iPSTFileCount].ToString();
                                    // RelativeFolderPath is the entry's path below
                                    // strSourceDirectory, skipping one separator. With source
                                    // C:\src and entry C:\src\alice\in.mbx it is alice\in.mbx. The
                                    // entry must be longer than the source path, or Substring
                                    // throws and the catch below skips the file.
                                    RelativeFolderPath = Entry.Substring(RootLength + 1);

                                    // mboxFileName is now replaced by the last folder name of
                                    // strSourceDirectory. Every entry in this branch therefore
                                    // gets the same notesTargetPath and database file name.
                                    iLastIndexPosition = strSourceDirectory.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                                    if (iLastIndexPosition != -1)
                                    {
                                        mboxFileName = strSourceDirectory.Substring(iLastIndexPosition + 1);
                                    }

                                    notesTargetPath = outputPathBox.Text + StringTable.PathSeparator() + mboxFileName + StringTable.StringAt575();
                                    String strSource_ODS_Database = outputPathBox.Text + StringTable.PathSeparator() + mboxFileName + StringTable.StringAt491();
                                    // The template's file name is StringAt576() + the version tag
                                    // + StringAt577(), so which template opens depends on the
                                    // installed version.
                                    String strDataBase_ODS_FileName = StringTable.StringAt576() + strItemDbName + StringTable.StringAt577();

                                    sess_dbitem = notesSession.GetDatabase(StringTable.EmptyText(), strDataBase_ODS_FileName, true);
                                    // A new database is made from the template at the output path for
                                    // the first entry; the later ones are written into that one.
                                    // The ACL entry is then granted reader access on it.
                                    sess_db_doc = sess_db_root ?? sess_dbitem.CreateFromTemplate(StringTable.EmptyText(), strSource_ODS_Database, true, 0);
                                    sess_db_root = sess_db_doc;

                                    sess_db_doc.GrantAccess(StringTable.StringAt578(), Domino.ACLLEVEL.ACLLEVEL_READER);
                                }
                                catch (Exception)
                                {
                                    // continue skips the increment at the bottom of the while
                                    // loop, so the index is moved here instead.
                                    iPSTFileCount = iPSTFileCount + 1;
                                    continue;
                                }
                            }
                            else
                            {
                                // Files outside the shared group get a fresh database from the
                                // template, named after the file. A failure here is not caught
                                // locally; it goes to the catch that ends the whole loop.
                                notesTargetPath = outputPathBox.Text + StringTable.PathSeparator() + mboxFileName + StringTable.StringAt575();
                                String strSource_ODS_Database = outputPathBox.Text + StringTable.PathSeparator() + mboxFileName + StringTable.StringAt491();
                                String strDataBase_ODS_FileName = StringTable.StringAt576() + strItemDbName + StringTable.StringAt577();

                                sess_dbitem = notesSession.GetDatabase(StringTable.EmptyText(), strDataBase_ODS_FileName, true);
                                sess_db_doc = sess_dbitem.CreateFromTemplate(StringTable.EmptyText(), strSource_ODS_Database, true, 0);

                                sess_db_doc.GrantAccess(StringTable.StringAt578(), Domino.ACLLEVEL.ACLLEVEL_READER);
                            }

                            // Mode code 10 is the one this Domino loop passes. srchItemDB must
                            // hold an entry at every index that srcMboxFiles has.
                            ReadFolderStructure(10, null, StringTable.EmptyText(), srcMboxFiles[iPSTFileCount].ToString(), mboxFileName, null, null, null, null, RelativeFolderPath, srchItemDB[iPSTFileCount]);

                            sess_doc = null;
                            sess_db_doc = null;
                        }
                        catch
                        {
                            // Any failure outside the shared-database setup shows one message and
                            // breaks out, including one inside ReadFolderStructure, so later files
                            // are not processed. The summary below still picks its text only from
                            // cancelRequested.
                            String strErrorMessageString = StringTable.StringAt579();

                            MainWindow.TopMostMessageBox.Show(strErrorMessageString, MessageBoxTitle, MessageBoxButtons.OK);

                            break;
                        }
                    }
                    catch
                    {
                    }

                    iPSTFileCount = iPSTFileCount + 1;
                }

                try
                {
                    notesSession = null;
                }
                catch
                {
                }

                String strMessage;

                // The summary text depends only on cancelRequested. StringAt582() and the trimmed
                // output path are then appended.
                if (cancelRequested)
                    strMessage = StringTable.StringAt580();
                else
                    strMessage = StringTable.StringAt581();

                String strResult = outputPathBox.Text.Trim();
                strMessage = strMessage + StringTable.StringAt582() + strResult;

                // Write a part of the Log that all the files were migrated to the destination Folder...
                try
                {
                    string strLogInfo1 = StringTable.StringAt583() + outputPathBox.Text.Trim();
                    AppendLogEntry(strLogInfo1);

                    if (cancelRequested)
                        AppendLogEntry(StringTable.StringAt584());
                    else
                        AppendLogEntry(StringTable.StringAt585());
                }
                catch
                {
                }
                
                // The output path is copied before ResetControlState runs, and that copy, not the
                // box, is what gets opened at the end.
                String strDestinationPathStr = outputPathBox.Text;
                ResetControlState();

                MainWindow.TopMostMessageBox.Show(strMessage, MessageBoxTitle);

                if (ShowSummaryMessage)
                {
                    strMessage = StringTable.StringAt586();
                    MainWindow.TopMostMessageBox.Show(strMessage, MessageBoxTitle);
                }

                // The log file (OutputDirectory + LogFileName()) and then the output folder are
                // each opened with the program named by StringAt587(), and only if they exist on
                // disk.
                String logFilePath = OutputDirectory + StringTable.LogFileName();
                if (System.IO.File.Exists(logFilePath))
                    System.Diagnostics.Process.Start(StringTable.StringAt587(), logFilePath);

                // Open the output directory...
                if (System.IO.Directory.Exists(strDestinationPathStr))
                    System.Diagnostics.Process.Start(StringTable.StringAt587(), strDestinationPathStr);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

                ResetControlState();
            }
        }

        #endregion

        #region IMAP and Exchange related action-Handlers...

        /// <summary>
        /// Uploads each file in srcMboxFiles into an IMAP account by one of three routes, tested in
        /// this order. Mode 22 or 28 with hideDetailsCheckBox ticked only works out the
        /// destination. Otherwise a ticked detailsCheckBox uses a Chilkat client. Otherwise an
        /// Aspose client (i_TransferEngine 0) or a MailBee client is used. Each route derives the
        /// destination from outputPathBox.Text, the file name and the merge and IncludeAllFiles
        /// settings, then calls ReadFolderStructure with mode 21. An exception for any file shows
        /// its text, resets the window and ends the run with no summary.
        /// </summary>
        private void ConvertMailboxFiles()
        {
            try
            {
                #region root to goal for gmail/G-Suite/IMAP migrations...

                // No path in this loop uses continue, so the single increment at the bottom is
                // enough. break and return are the only early exits.
                int iPSTFileCount = 0;
                while (iPSTFileCount < this.srcMboxFiles.Count)
                {
                    try
                    {
                        RelativeFolderPath = String.Empty;

                        // This route creates no client. All three client arguments to
                        // ReadFolderStructure are null; only TargetFolder and the paths are
                        // passed.
                        if ((conversionMode == 22 || conversionMode == 28) &&
                            hideDetailsCheckBox.Checked == true)
                        {
                            // If user has opted to cancel at any point of time...
                            if (cancelRequested)
                            {
                                break;
                            }

                            string mboxFileName = string.Empty;
                            int iLastIndexPosition = srcMboxFiles[iPSTFileCount].ToString().LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                            if (iLastIndexPosition != -1)
                            {
                                mboxFileName = srcMboxFiles[iPSTFileCount].ToString().Substring(iLastIndexPosition + 1);
                            }

                            string strDestinationDirectory = this.outputPathBox.Text;

                            // Without IncludeAllFiles, each file gets its own folder,
                            // outputPathBox.Text + StringAt540() + file name. Mode 29 uses the box
                            // text unchanged. Merging into one folder clears the destination to an
                            // empty string instead.
                            if (IncludeAllFiles == false)
                            {
                                if (MergeIntoSingleFolderCheckBox.Checked == false)
                                {
                                    if (conversionMode != 29)
                                    {
                                        strDestinationDirectory = strDestinationDirectory + StringTable.StringAt540() + mboxFileName;
                                    }
                                }
                                else
                                {
                                    strDestinationDirectory = string.Empty;
                                }
                            }
                            else
                            {
                                if (MergeIntoSingleFolderCheckBox.Checked == true)
                                {
                                    strDestinationDirectory = string.Empty;
                                }

                                // With IncludeAllFiles the structure comes from the path below
                                // strSourceDirectory. When a destination remains (no merge), it is
                                // prefixed as destination + PathSeparator() + alice\in.mbx. In
                                // merge mode the relative path is used bare.
                                int RootLength = strSourceDirectory.Length;
                                string Entry = srcMboxFiles[iPSTFileCount].ToString();

                                // Prepare the filename with relative path from source directory...
                                RelativeFolderPath = Entry.Substring(RootLength + 1);

                                if (strDestinationDirectory.Length > 0)
                                {
                                    RelativeFolderPath = strDestinationDirectory + StringTable.PathSeparator() + RelativeFolderPath;
                                }
                            }

                            // CurrentSourcePath is updated before each ReadFolderStructure call,
                            // so it always names the file being processed.
                            CurrentSourcePath = srcMboxFiles[iPSTFileCount].ToString();
                            ReadFolderStructure(21, null, strDestinationDirectory, srcMboxFiles[iPSTFileCount].ToString(), StringTable.EmptyText(), TargetFolder, null, null, null, RelativeFolderPath, srchItemDB[iPSTFileCount]);
                        }
                        else if (detailsCheckBox.Checked == true)
                        {
                            // IMAP authentication software initialization...
                            Chilkat.Imap chilkat_imap_Client = null;

                            bool b_chilkat_imap_Client = false;
                            bool b_chilkat_imap_ClientLogin = true;

                            try
                            {
                                chilkat_imap_Client = new Chilkat.Imap();
                                // UnlockComponent must succeed before the Chilkat client is used.
                                // A false result and an exception both show StringAt550() and
                                // return from the whole method, leaving the remaining files
                                // unprocessed and no summary shown.
                                b_chilkat_imap_Client = chilkat_imap_Client.UnlockComponent(StringTable.StringAt549());
                                if (b_chilkat_imap_Client != true)
                                {
                                    System.Windows.Forms.MessageBoxButtons MsgBoxButton = System.Windows.Forms.MessageBoxButtons.OK;

                                    MessageBox.Show(StringTable.StringAt550(), MessageBoxTitle, MsgBoxButton, System.Windows.Forms.MessageBoxIcon.Error);

                                    return;
                                }
                            }
                            catch
                            {
                                System.Windows.Forms.MessageBoxButtons MsgBoxButton = System.Windows.Forms.MessageBoxButtons.OK;

                                MessageBox.Show(StringTable.StringAt550(), MessageBoxTitle, MsgBoxButton, System.Windows.Forms.MessageBoxIcon.Error);

                                return;
                            }

                            // SSL and the port are set before Connect. The server, port and
                            // credential fields are the same ones the Aspose and MailBee route
                            // uses.
                            chilkat_imap_Client.Ssl = true;
                            chilkat_imap_Client.Port = iIMAP_Port;

                            // must occur before Login...
                            b_chilkat_imap_ClientLogin = chilkat_imap_Client.Connect(strIMAP_Server);
                            // If Connect or Login fails, the loop moves on to the next file without
                            // a message (a connection whose login failed is closed first).
                            if (b_chilkat_imap_ClientLogin == true)
                            {
                                // Connection done...
                                b_chilkat_imap_ClientLogin = chilkat_imap_Client.Login(strIMAP_UserName, strIMAP_Password);
                                // Cancel is checked only after a successful login, so a cancel
                                // request still costs one connect and login. The client is
                                // disconnected before the loop is left.
                                if (b_chilkat_imap_ClientLogin == true)
                                {
                                    // If user has opted to cancel at any point of time...
                                    if (cancelRequested)
                                    {
                                        chilkat_imap_Client.Disconnect();
                                        break;
                                    }

                                    string mboxFileName = string.Empty;

                                    int iLastIndexPosition = srcMboxFiles[iPSTFileCount].ToString().LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                                    if (iLastIndexPosition != -1)
                                    {
                                        mboxFileName = srcMboxFiles[iPSTFileCount].ToString().Substring(iLastIndexPosition + 1);
                                    }

                                    string strDestinationDirectory = this.outputPathBox.Text;

                                    try
                                    {
                                        if (IncludeAllFiles == false)
                                        {
                                            if (MergeIntoSingleFolderCheckBox.Checked == false)
                                            {
                                                if (conversionMode != 29)
                                                {
                                                    strDestinationDirectory = strDestinationDirectory
                                                        + StringTable.StringAt540() + mboxFileName;

                                                    // Create the user folder in the destination before adding any data...
                                                    // A folder left by an earlier run is refused by CreateMailbox, so one
                                                    // that can be selected counts as made.
                                                    b_chilkat_imap_ClientLogin = chilkat_imap_Client.SelectMailbox(strDestinationDirectory) || chilkat_imap_Client.CreateMailbox(strDestinationDirectory);
                                                    // If the per-file folder can be neither selected nor
                                                    // created, the code retries under a new root,
                                                    // StringAt567() + outputPathBox.Text. If that works,
                                                    // the folder box shows the new root and
                                                    // b_RootLocationChanged is set for the rest of the
                                                    // run. The file's folder then becomes root +
                                                    // MailboxSeparator() + file name. The Aspose and
                                                    // MailBee route reads that flag for later files too.
                                                    if (b_chilkat_imap_ClientLogin == false)
                                                    {
                                                        strDestinationDirectory = StringTable.StringAt567() + this.outputPathBox.Text;
                                                        b_chilkat_imap_ClientLogin = chilkat_imap_Client.SelectMailbox(strDestinationDirectory) || chilkat_imap_Client.CreateMailbox(strDestinationDirectory);

                                                        if (b_chilkat_imap_ClientLogin == true)
                                                        {
                                                            SetFolderText(strDestinationDirectory);
                                                            
                                                            b_RootLocationChanged = true;

                                                            strDestinationDirectory = strDestinationDirectory + StringTable.MailboxSeparator() + mboxFileName;
                                                            b_chilkat_imap_ClientLogin = chilkat_imap_Client.SelectMailbox(strDestinationDirectory) || chilkat_imap_Client.CreateMailbox(strDestinationDirectory);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                strDestinationDirectory = string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            if (MergeIntoSingleFolderCheckBox.Checked == true)
                                            {
                                                strDestinationDirectory = string.Empty;
                                            }

                                            // Prepare the filename with relative path from source directory...
                                            int RootLength = strSourceDirectory.Length;
                                            // In this route the relative path is not prefixed with
                                            // the destination, unlike the first route. The
                                            // destination and the relative path reach
                                            // ReadFolderStructure as separate arguments.
                                            string Entry = srcMboxFiles[iPSTFileCount].ToString();
                                            RelativeFolderPath = Entry.Substring(RootLength + 1);
                                        }
                                    }
                                    catch
                                    {
                                    }

                                    // At this point the flag tells whether the per-file folder is
                                    // there (selected or made) when it was asked for. Otherwise it
                                    // holds the login result.
                                    if (b_chilkat_imap_ClientLogin == true)
                                    {
                                        // Both the cKImap_Client field and the chilkat_imap_Client
                                        // argument give ReadFolderStructure the same client for
                                        // this file.
                                        cKImap_Client = chilkat_imap_Client;
                                        CurrentSourcePath = srcMboxFiles[iPSTFileCount].ToString();

                                        ReadFolderStructure(21, null, strDestinationDirectory, srcMboxFiles[iPSTFileCount].ToString(), StringTable.EmptyText(), TargetFolder, null, chilkat_imap_Client, null, RelativeFolderPath, srchItemDB[iPSTFileCount]);

                                        try
                                        {
                                            // Finalize
                                            chilkat_imap_Client.Disconnect();
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    else
                                    {
                                        // Reached only when a requested folder could not be made
                                        // even under the fallback root. The message, and any
                                        // program started, depend on the mode: StringAt562() for
                                        // 22 and 28, StringAt564() for 24, and a message alone for
                                        // 29 to 34. The window is then reset and the method
                                        // returns without a summary.
                                        System.Windows.Forms.MessageBoxButtons MsgBoxButton = System.Windows.Forms.MessageBoxButtons.OK;

                                        if (conversionMode == 22 || conversionMode == 28)
                                        {
                                            MessageBox.Show(StringTable.StringAt561(), MessageBoxTitle, MsgBoxButton, System.Windows.Forms.MessageBoxIcon.Exclamation);

                                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(StringTable.StringAt562()));
                                        }
                                        else if (conversionMode == 24)
                                        {
                                            MessageBox.Show(StringTable.StringAt563(), MessageBoxTitle, MsgBoxButton, System.Windows.Forms.MessageBoxIcon.Exclamation);

                                            System.Diagnostics.Process.Start(StringTable.StringAt564());
                                        }
                                        else if (conversionMode == 29 || conversionMode == 30 || conversionMode == 31 ||
                                            conversionMode == 32 || conversionMode == 33 || conversionMode == 34)
                                        {
                                            MessageBox.Show(StringTable.StringAt565(), MessageBoxTitle, MsgBoxButton, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                        }

                                        ResetControlState();

                                        return;
                                    }
                                }
                                else
                                {
                                    chilkat_imap_Client.Disconnect();
                                }
                            }
                        }
                        else
                        {
                            // Transfer to IMAP...
                            string strDestinationDirectory = this.outputPathBox.Text;
                            // b_NotOutlookConversion is the opposite of IncludeAllFiles. True
                            // means one folder per file; false means the source tree is kept
                            // through RelativeFolderPath.
                            bool b_NotOutlookConversion = true;

                            if (IncludeAllFiles == true)
                            {
                                b_NotOutlookConversion = false;
                            }

                            Aspose.Email.Clients.Imap.ImapClient aspose_gmail_Client = null;
                            // A MailBee client is constructed even when the Aspose engine is
                            // chosen, so the argument passed to ReadFolderStructure is never null.
                            // With engine 0 it is never connected.
                            MailBee.ImapMail.Imap mailBee_imap_Client = new MailBee.ImapMail.Imap();

                            if (cancelRequested)
                            {
                                break;
                            }

                            string mboxFileName = string.Empty;
                            int iLastIndexPosition = srcMboxFiles[iPSTFileCount].ToString().LastIndexOf(System.IO.Path.DirectorySeparatorChar);

                            if (iLastIndexPosition != -1)
                            {
                                mboxFileName = srcMboxFiles[iPSTFileCount].ToString().Substring(iLastIndexPosition + 1);
                            }

                            // i_TransferEngine 0 selects Aspose; any other value selects MailBee.
                            if (i_TransferEngine == 0)
                            {
                                // IMAP Session client creation starts appearing from here...
                                aspose_gmail_Client = new Aspose.Email.Clients.Imap.ImapClient(strIMAP_Server, iIMAP_Port, strIMAP_UserName, strIMAP_Password);

                                // The timeout is set to 400000 before the first server call.
                                aspose_gmail_Client.Timeout = 400000;

                                try
                                {
                                    if (b_NotOutlookConversion)
                                    {
                                        if (MergeIntoSingleFolderCheckBox.Checked == false)
                                        {
                                            if (conversionMode != 29)
                                            {
                                                // Once the Chilkat route has set
                                                // b_RootLocationChanged, folders go under the new
                                                // root joined by MailboxSeparator(). Any
                                                // MailboxSeparator() inside the file name is first
                                                // turned into Underscore(), so the only one after
                                                // the root is the joiner added here. Otherwise
                                                // StringAt540() joins, as in the other routes.
                                                if (b_RootLocationChanged)
                                                {
                                                    mboxFileName = mboxFileName.Replace(StringTable.MailboxSeparator(), StringTable.Underscore());
                                                    
                                                    strDestinationDirectory = strDestinationDirectory + StringTable.MailboxSeparator() + mboxFileName;
                                                }
                                                else
                                                    strDestinationDirectory = strDestinationDirectory
                                                        + StringTable.StringAt540() + mboxFileName;
                                            }

                                            // Checking ExistFolder first means a folder left by an
                                            // earlier run is reused rather than created again.
                                            if (aspose_gmail_Client.ExistFolder(strDestinationDirectory) == false)
                                            {
                                                aspose_gmail_Client.CreateFolder(strDestinationDirectory);
                                            }
                                        }
                                        else
                                        {
                                            strDestinationDirectory = string.Empty;
                                        }
                                    }
                                    else
                                    {
                                        if (MergeIntoSingleFolderCheckBox.Checked == true)
                                        {
                                            strDestinationDirectory = string.Empty;
                                        }

                                        // Prepare the filename with relative path from source directory...
                                        int RootLength = strSourceDirectory.Length;
                                        string Entry = srcMboxFiles[iPSTFileCount].ToString();
                                        RelativeFolderPath = Entry.Substring(RootLength + 1);
                                    }
                                }
                                catch
                                {
                                    // The client signs in on its first call here: a refused sign-in
                                    // or folder ends the run with the message below.
                                    throw;
                                }

                                // The aspose_Client field is pointed at this file's client, which
                                // is disposed once the file is done.
                                aspose_Client = aspose_gmail_Client;
                            }
                            else
                            {
                                try
                                {
                                    mailBee_imap_Client = new MailBee.ImapMail.Imap();

                                    // If Connect or Login returns false, no folder or log setup
                                    // happens and no exception is raised. The loop still goes on
                                    // to ReadFolderStructure with this client.
                                    if (mailBee_imap_Client.Connect(strIMAP_Server, iIMAP_Port) == true)
                                    {
                                        if (mailBee_imap_Client.Login(strIMAP_UserName, strIMAP_Password) == true)
                                        {
                                            if (b_NotOutlookConversion)
                                            {
                                                if (MergeIntoSingleFolderCheckBox.Checked == false)
                                                {
                                                    if (conversionMode != 29)
                                                    {
                                                        if (b_RootLocationChanged)
                                                        {
                                                            mboxFileName = mboxFileName.Replace(StringTable.MailboxSeparator(), StringTable.Underscore());
                                                            
                                                            strDestinationDirectory = strDestinationDirectory + StringTable.MailboxSeparator() + mboxFileName;
                                                        }
                                                        else
                                                            strDestinationDirectory = strDestinationDirectory
                                                                + StringTable.StringAt540() + mboxFileName;
                                                    }

                                                    // DownloadFolders is asked for folders matching the
                                                    // destination name; an empty result means the folder
                                                    // is missing, and it is created.
                                                    MailBee.ImapMail.FolderCollection fFolders = mailBee_imap_Client.DownloadFolders(false, null, strDestinationDirectory);
                                                    if (fFolders.Count == 0)
                                                    {
                                                        mailBee_imap_Client.CreateFolder(strDestinationDirectory);
                                                    }
                                                }
                                                else
                                                {
                                                    strDestinationDirectory = string.Empty;
                                                }
                                            }
                                            else
                                            {
                                                if (MergeIntoSingleFolderCheckBox.Checked == true)
                                                {
                                                    strDestinationDirectory = string.Empty;
                                                }

                                                // Prepare the filename with relative path from source directory...
                                                int RootLength = strSourceDirectory.Length;
                                                string Entry = srcMboxFiles[iPSTFileCount].ToString();
                                                RelativeFolderPath = Entry.Substring(RootLength + 1);
                                            }

                                            mailbee_mailClient = mailBee_imap_Client;

                                            try
                                            {
                                                // With b_CreateLog set, MailBee writes its own
                                                // session log to OutputDirectory + StringAt588(),
                                                // with MaxSize 5242880 (5 × 1024 × 1024). A failure
                                                // while setting up the log is ignored.
                                                if (b_CreateLog)
                                                {
                                                    mailBee_imap_Client.Log.Enabled = true;
                                                    mailBee_imap_Client.Log.Filename = OutputDirectory + StringTable.StringAt588();
                                                    mailBee_imap_Client.Log.MaxSize = 5242880;
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                    // A refused connection, sign-in or folder ends the run with the
                                    // message below.
                                    throw;
                                }

                            }

                            CurrentSourcePath = srcMboxFiles[iPSTFileCount].ToString();
                            ReadFolderStructure(21, null, strDestinationDirectory, srcMboxFiles[iPSTFileCount].ToString(), StringTable.EmptyText(), TargetFolder, aspose_gmail_Client, null, mailBee_imap_Client, RelativeFolderPath, srchItemDB[iPSTFileCount]);

                            // Finalize
                            try
                            {
                                // The client is closed by the engine that was used: Aspose's is
                                // disposed and MailBee's disconnected. Errors here are ignored so
                                // the next file still runs.
                                if (i_TransferEngine == 0)
                                    aspose_gmail_Client.Dispose();
                                else
                                    mailBee_imap_Client.Disconnect();
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // This catch handles every exception for a file, including those rethrown
                        // from the Aspose and MailBee setup. It shows the message and returns, so
                        // later files are skipped and no summary or log lines are written.
                        System.Windows.Forms.MessageBox.Show(ex.Message);

                        ResetControlState();

                        return;
                    }
                    iPSTFileCount = iPSTFileCount + 1;
                }
                #endregion

                #region print out the Completion Message

                String strResult = outputPathBox.Text.Trim();

                String strMessage;
                // In merge mode the path shown is emptied and the suffix comes from StringAt589()
                // to StringAt594() instead of StringAt595() to StringAt600(); modes 31 to 34 share
                // one suffix. A mode not listed gets only the base completion or cancel text.
                if (MergeIntoSingleFolderCheckBox.Checked == true)
                {
                    strResult = StringTable.EmptyText();

                    if (cancelRequested)
                        strMessage = StringTable.StringAt580();
                    else
                        strMessage = StringTable.StringAt581();

                    if (conversionMode == 22)
                        strMessage = strMessage + StringTable.StringAt589() + strResult;
                    else if (conversionMode == 28)
                        strMessage = strMessage + StringTable.StringAt590() + strResult;
                    else if (conversionMode == 24)
                        strMessage = strMessage + StringTable.StringAt591() + strResult;
                    else if (conversionMode == 29)
                        strMessage = strMessage + StringTable.StringAt592() + strResult;
                    else if (conversionMode == 30)
                        strMessage = strMessage + StringTable.StringAt593() + strResult;
                    else if (conversionMode == 31 || conversionMode == 32 || conversionMode == 33 || conversionMode == 34)
                        strMessage = strMessage + StringTable.StringAt594() + strResult;
                }
                else
                {
                    if (cancelRequested)
                        strMessage = StringTable.StringAt580();
                    else
                        strMessage = StringTable.StringAt581();

                    if (conversionMode == 22)
                        strMessage = strMessage + StringTable.StringAt595() + strResult;
                    else if (conversionMode == 28)
                        strMessage = strMessage + StringTable.StringAt596() + strResult;
                    else if (conversionMode == 24)
                        strMessage = strMessage + StringTable.StringAt597() + strResult;
                    else if (conversionMode == 29)
                        strMessage = strMessage + StringTable.StringAt598() + strResult;
                    else if (conversionMode == 30)
                        strMessage = strMessage + StringTable.StringAt599() + strResult;
                    else if (conversionMode == 31 || conversionMode == 32 || conversionMode == 33 || conversionMode == 34)
                        strMessage = strMessage + StringTable.StringAt600() + strResult;
                }

                // Write a part of the Log that all the files were migrated to the destination Folder...
                try
                {
                    // The log line is picked by mode from StringAt601() to StringAt606() and uses
                    // the same strResult, so in merge mode it ends with an empty path as well. For
                    // an unlisted mode, AppendLogEntry receives an empty string.
                    string strLogInfo1 = string.Empty;
                    if (conversionMode == 22)
                        strLogInfo1 = StringTable.StringAt601() + strResult;
                    else if (conversionMode == 28)
                        strLogInfo1 = StringTable.StringAt602() + strResult;
                    else if (conversionMode == 24)
                        strLogInfo1 = StringTable.StringAt603() + strResult;
                    else if (conversionMode == 29)
                        strLogInfo1 = StringTable.StringAt604() + strResult;
                    else if (conversionMode == 30)
                        strLogInfo1 = StringTable.StringAt605() + strResult;
                    else if (conversionMode == 31 || conversionMode == 32 || conversionMode == 33 || conversionMode == 34)
                        strLogInfo1 = StringTable.StringAt606() + strResult;

                    AppendLogEntry(strLogInfo1);

                    if (cancelRequested)
                        AppendLogEntry(StringTable.StringAt584());
                    else
                        AppendLogEntry(StringTable.StringAt585());
                }
                catch
                {
                }

                // The window is reset before the message boxes. Afterwards only the log file is
                // opened, not the output location.
                ResetControlState();

                MainWindow.TopMostMessageBox.Show(strMessage, MessageBoxTitle);

                if (ShowSummaryMessage)
                {
                    strMessage = StringTable.StringAt586();
                    MainWindow.TopMostMessageBox.Show(strMessage, MessageBoxTitle);
                }

                String logFilePath = OutputDirectory + StringTable.LogFileName();
                if (System.IO.File.Exists(logFilePath))
                    System.Diagnostics.Process.Start(StringTable.StringAt587(), logFilePath);
                #endregion
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);

                ResetControlState();
            }
        }

        /// <summary>
        /// Uploads each source in srcMboxFiles to Exchange through the EWS client held in Client,
        /// optionally impersonating a different mailbox per source. For each file it works out
        /// RelativeFolderPath and a folder name, and finds or creates TargetFolder under
        /// mailboxInfo.RootUri. It then calls ReadFolderStructure with mode 11. With impersonation,
        /// the mailbox comes from the first folder under strSourceDirectory, matched against
        /// FolderNames, whose entries line up by index with MailboxAddresses. An unhandled
        /// exception for a file ends the run without a summary.
        /// </summary>
        private void ConvertExchangeMailboxes()
        {
            try
            {
                Aspose.Email.Clients.Exchange.WebService.IEWSClient EWSClient = null;

                // PreviousUser holds the last impersonated address, so the two log lines about a
                // mailbox change are written once per change, not once per file.
                string PreviousUser = string.Empty;

                // In this for loop, continue moves straight to the next index, unlike the while
                // loops above.
                for (int i = 0; i < srcMboxFiles.Count; i++)
                {
                    try
                    {
                        // If user has opted to cancel at any point of time...
                        if (cancelRequested)
                        {
                            break;
                        }

                        string mboxFileName = string.Empty;
                        int iLastIndexPosition = srcMboxFiles[i].ToString().LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                        if (iLastIndexPosition != -1)
                        {
                            mboxFileName = srcMboxFiles[i].ToString().Substring(iLastIndexPosition + 1);
                            // CurrentFileName is updated only when the path has a separator;
                            // otherwise it keeps the previous file's name.
                            CurrentFileName = mboxFileName;
                        }

                        // The default destination is one folder per file: outputPathBox.Text +
                        // StringAt540() + file name.
                        String strDestinationDirectory = outputPathBox.Text + StringTable.StringAt540() + mboxFileName;

                        RelativeFolderPath = string.Empty;
                        if (IncludeAllFiles ||
                            mboxFileName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                // Prepare the filename with relative path from source directory...
                                int RootLength = strSourceDirectory.Length;
                                string Entry = srcMboxFiles[i].ToString();

                                RelativeFolderPath = Entry.Substring(RootLength + 1);

                                // For folder trees and StringAt574()-prefixed names, the
                                // destination is outputPathBox.Text itself, and the structure is
                                // carried by RelativeFolderPath instead.
                                strDestinationDirectory = outputPathBox.Text;
                                if (MergeIntoSingleFolderCheckBox.Checked == true)
                                {
                                    // In merge mode the first level of the relative path is
                                    // dropped: alice + PathSeparator() + Inbox.mbx becomes
                                    // Inbox.mbx. An entry with no PathSeparator() in its relative
                                    // path is skipped. So is any entry whose path cannot be cut,
                                    // through the catch below.
                                    iLastIndexPosition = RelativeFolderPath.IndexOf(StringTable.PathSeparator());
                                    if (iLastIndexPosition != -1)
                                    {
                                        RelativeFolderPath = RelativeFolderPath.Substring(iLastIndexPosition + 1);
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                        }

                        CurrentTargetName = strDestinationDirectory;
                        // Without impersonation the folder is resolved against the current
                        // mailbox. The exception is modes 23 and 25 with chxAdvanceSetting ticked,
                        // where TargetFolder is left as it was.
                        if (ImpersonateUsersCheckBox.Checked == false)
                        {
                            if (!((conversionMode == 23 || conversionMode == 25) && chxAdvanceSetting.Checked == true))
                            {
                                EWSClient = Client;
                                string folderUri = mailboxInfo.RootUri;

                                // Merge mode uploads into the mailbox root itself. Otherwise the
                                // named folder is looked up with FolderExists and created under
                                // the root when the out value comes back null.
                                if (MergeIntoSingleFolderCheckBox.Checked == true)
                                {
                                    TargetFolder = EWSClient.GetFolderInfo(folderUri);
                                }
                                else
                                {
                                    EWSClient.FolderExists(folderUri, strDestinationDirectory, out TargetFolder);

                                    if (TargetFolder == null)
                                        TargetFolder = EWSClient.CreateFolder(folderUri, strDestinationDirectory);
                                }
                            }
                        }
                        else if (ImpersonateUsersCheckBox.Checked == true)
                        {
                            try
                            {
                                string strImpersonatedUser = string.Empty;
                                string strMailboxToSearch = srcMboxFiles[i].ToString();
                                // The mailbox to impersonate is named by the first folder below
                                // strSourceDirectory: for source C:\src and entry
                                // C:\src\alice\in.mbx it is alice. A file directly under the root
                                // yields its own file name.
                                strMailboxToSearch = strMailboxToSearch.Substring(strSourceDirectory.Length + 1);

                                int iLocFound = strMailboxToSearch.IndexOf(System.IO.Path.DirectorySeparatorChar);
                                if (iLocFound != -1)
                                {
                                    strMailboxToSearch = strMailboxToSearch.Substring(0, iLocFound);
                                }

                                if (strMailboxToSearch == StringTable.EmptyText())
                                {
                                    continue;
                                }

                                for (int ij = 0; ij < FolderNames.Count; ij++)
                                {
                                    try
                                    {
                                        // A match means either string starts with the other,
                                        // ignoring case. alice matches Alice Smith through the
                                        // second test, and alice2 matches alice through the first.
                                        // The first match in FolderNames wins. If the first test
                                        // fails, the second reads strMailboxToSearch.Length
                                        // characters of FolderNames[ij]; a shorter entry throws
                                        // there and the empty catch moves on.
                                        if (strMailboxToSearch.IndexOf(FolderNames[ij], 0, strMailboxToSearch.Length, StringComparison.OrdinalIgnoreCase) == 0 || FolderNames[ij].IndexOf(strMailboxToSearch, 0, strMailboxToSearch.Length, StringComparison.OrdinalIgnoreCase) == 0)
                                        {
                                            strImpersonatedUser = MailboxAddresses[ij];
                                            break;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }

                                // The chosen address is compared with NoMatchText(); when they are
                                // equal, the else below skips the file.
                                if (strImpersonatedUser != StringTable.NoMatchText())
                                {
                                    try
                                    {
                                        // impersonate as this user
                                        if (chxAdvanceSetting.Checked == false)
                                        {
                                            try
                                            {
                                                Client.ImpersonateUser(Aspose.Email.Clients.Exchange.WebService.ItemChoice.SmtpAddress, strImpersonatedUser);
                                                defaultOrganizerAddress = strImpersonatedUser;
                                            }
                                            catch (Exception impersonationError)
                                            {
                                                // On an error whose message contains StringAt607(),
                                                // or contains StringAt608() in mode 25, the client
                                                // reconnects with ConnectWithOAuth. && binds before
                                                // ||, so the mode condition applies only to the
                                                // second text. Any other error waits 5000 ms. Either
                                                // way the call is retried once, and a second failure
                                                // goes to the catch below, which skips this file.
                                                if (impersonationError.Message.IndexOf(StringTable.StringAt607(), 0) != -1 ||
                                                    impersonationError.Message.IndexOf(StringTable.StringAt608(), 0) != -1 && conversionMode == 25)
                                                {
                                                    ConnectWithOAuth();
                                                }
                                                else
                                                {
                                                    System.Threading.Thread.Sleep(5000);
                                                }
                                                Client.ImpersonateUser(Aspose.Email.Clients.Exchange.WebService.ItemChoice.SmtpAddress, strImpersonatedUser);
                                                defaultOrganizerAddress = strImpersonatedUser;
                                            }

                                            // get mailbox info...
                                            Aspose.Email.Clients.Exchange.ExchangeMailboxInfo exchMailInfo = Client.GetMailboxInfo(strImpersonatedUser);
                                            // mailboxInfo now describes the impersonated mailbox,
                                            // so the RootUri used below for TargetFolder is that
                                            // user's root.
                                            mailboxInfo = exchMailInfo;
                                        }
                                        else
                                        {
                                            try
                                            {
                                                // With chxAdvanceSetting ticked, no impersonation
                                                // call is made here. Only the organizer address and,
                                                // when the address is found,
                                                // administrator_Email_Address are set, and
                                                // TargetFolder is not resolved below.
                                                defaultOrganizerAddress = strImpersonatedUser;

                                                if (strImpersonatedUser.Length > 0)
                                                {
                                                    // The administrator address is taken from the same
                                                    // index in administratorAddresses, so the two lists must
                                                    // stay aligned.
                                                    int iindex = impersonatedAddresses.IndexOf(strImpersonatedUser);
                                                    if (iindex != -1)
                                                    {
                                                        administrator_Email_Address = administratorAddresses[iindex];
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }

                                        // The two log lines name the source folder and the address
                                        // it maps to. They are written only when the address
                                        // differs from the previous one and is not empty.
                                        // PreviousUser is updated even for an empty address.
                                        if (strImpersonatedUser != PreviousUser)
                                        {
                                            if (strImpersonatedUser.Length > 0)
                                            {
                                                try
                                                {
                                                    string strLogInfo1 = string.Empty;
                                                    strLogInfo1 = StringTable.StringAt609() + StringTable.StringAt511() + strMailboxToSearch;
                                                    AppendLogEntry(strLogInfo1);
                                                    strLogInfo1 = StringTable.StringAt610() + StringTable.StringAt511() + strImpersonatedUser;
                                                    AppendLogEntry(strLogInfo1);
                                                }
                                                catch
                                                {
                                                }
                                            }

                                            PreviousUser = strImpersonatedUser;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        // A failure in impersonation, mailbox lookup or organizer
                                        // setup skips only this file; the loop goes on with the
                                        // next one.
                                        continue;
                                    }
                                }
                                else
                                {
                                    continue;
                                }

                                if (chxAdvanceSetting.Checked == false)
                                {
                                    EWSClient = Client;
                                    string folderUri = mailboxInfo.RootUri;

                                    if (MergeIntoSingleFolderCheckBox.Checked == true)
                                    {
                                        TargetFolder = EWSClient.GetFolderInfo(folderUri);
                                    }
                                    else
                                    {
                                        EWSClient.FolderExists(folderUri, strDestinationDirectory, out TargetFolder);

                                        if (TargetFolder == null)
                                            TargetFolder = EWSClient.CreateFolder(folderUri, strDestinationDirectory);
                                    }
                                }
                            }
                            catch
                            {
                                // Without this user's folder the items would go to the previous
                                // file's one: the run ends with the message below, as it does
                                // without impersonation.
                                throw;
                            }
                        }

                        CurrentSourcePath = srcMboxFiles[i].ToString();
                        // Mode code 11 is passed with no client arguments. TargetFolder is the
                        // destination: the one resolved above, or the previous file's when the
                        // steps above did not set it.
                        ReadFolderStructure(11, null, StringTable.EmptyText(), srcMboxFiles[i].ToString(), StringTable.EmptyText(), TargetFolder, null, null, null, RelativeFolderPath, srchItemDB[i]);
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message);

                        ResetControlState();

                        return;
                    }
                }

                // CurrentPst is disposed once after the loop, if set; this method never assigns
                // it.
                if (CurrentPst != null)
                    CurrentPst.Dispose();

                String strMessage;
                if (cancelRequested)
                    strMessage = StringTable.StringAt580();
                else
                    strMessage = StringTable.StringAt581();

                String strResult = outputPathBox.Text.Trim();

                // In merge mode the summary and log show an empty path, since items went into the
                // mailbox root rather than a named folder.
                if (MergeIntoSingleFolderCheckBox.Checked == true)
                {
                    strResult = String.Empty;
                }

                strMessage = strMessage + StringTable.StringAt611() + strResult;

                // Write a part of the Log that all the files were migrated to the destination Folder...
                try
                {
                    string strLogInfo1 = StringTable.StringAt612() + strResult;
                    AppendLogEntry(strLogInfo1);

                    if (cancelRequested)
                        AppendLogEntry(StringTable.StringAt584());
                    else
                        AppendLogEntry(StringTable.StringAt585());
                }
                catch
                {
                }
                
                // As in the IMAP loop, ResetControlState runs before the message boxes, and only
                // the log file is opened afterwards.
                ResetControlState();

                MainWindow.TopMostMessageBox.Show(strMessage, MessageBoxTitle);

                if (ShowSummaryMessage)
                {
                    strMessage = StringTable.StringAt586();
                    MainWindow.TopMostMessageBox.Show(strMessage, MessageBoxTitle);
                }

                String logFilePath = OutputDirectory + StringTable.LogFileName();
                if (System.IO.File.Exists(logFilePath))
                    System.Diagnostics.Process.Start(StringTable.StringAt587(), logFilePath);
            }
            catch (Exception ex)
            {
                // An exception outside the per-file handling, such as while building the summary,
                // shows its text and resets the window.
                System.Windows.Forms.MessageBox.Show(ex.Message);

                ResetControlState();
            }
        }
        #endregion
   }
}
