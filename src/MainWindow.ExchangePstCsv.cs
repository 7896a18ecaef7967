using System;
using System.Diagnostics;
using System.IO;
using App.Strings;

namespace WelneLix
{
	public partial class MainWindow : System.Windows.Forms.Form
	{
        /// <summary>
        /// Works through srcMboxFiles by index. For each file it picks or creates an Exchange
        /// folder, in the signed-in mailbox or, with impersonation, in the matched user's mailbox,
        /// then hands the file to ReadFolderStructure with that folder. An exception that escapes
        /// one file shows its message, resets the controls and returns, so no summary is shown for
        /// that run. Every skip path increments fileIndex before continue; without that the loop
        /// would retry the same file forever.
        /// </summary>
        private void UploadToExchange()
        {
            try
            {
                // Holds the mailbox of the last file processed under impersonation. The two log
                // lines are written only when the next file maps to a different mailbox, so a run
                // of files for one user is logged once.
                string currentMailbox = string.Empty;
                int fileIndex = 0;
                string fileName;
                int separatorIndex;
                string targetName;
                int sourceLength;
                string sourcePath;
                int subFolderIndex;
                Aspose.Email.Clients.Exchange.WebService.IEWSClient client;
                string rootUri, mailbox, userFolder;
                int userSeparatorIndex;
                Aspose.Email.Clients.Exchange.WebService.IEWSClient userClient;
                string userRootUri;
                int nameIndex;
                Aspose.Email.Clients.Exchange.ExchangeMailboxInfo userMailboxInfo;
                string userMailbox, logText;
                // srcMboxFiles and srchItemDB are read with the same index at the
                // ReadFolderStructure call, so srchItemDB needs at least as many entries as
                // srcMboxFiles.
                while (fileIndex < srcMboxFiles.Count)
                {
                    try
                    {
                        // Cancellation is checked once per file, before any work on it. A file
                        // already inside ReadFolderStructure is not stopped here, and break goes
                        // to the summary, which then picks the cancelled message.
                        if (cancelRequested)
                        {
                            break;
                        }
                        fileName = string.Empty;
                        // The file name is the text after the last backslash, e.g.
                        // "C:\src\a\Inbox.mbox" gives "Inbox.mbox". With no backslash, fileName
                        // stays empty and CurrentFileName keeps the previous file's value.
                        separatorIndex = srcMboxFiles[fileIndex].ToString().LastIndexOf('\\');
                        if (separatorIndex != -1)
                        {
                            fileName = srcMboxFiles[fileIndex].ToString().Substring(separatorIndex + 1);
                            CurrentFileName = fileName;
                        }
                        // Default folder name: output box text, the StringTable separator and the
                        // file name. It is kept only when the filter below does not apply.
                        targetName = outputPathBox.Text.ToString() + StringTable.StringAt540() + fileName;
                        RelativeFolderPath = string.Empty;
                        // When all files are included, or the file name starts with
                        // StringTable.StringAt574() (case-insensitive), the path under the source
                        // directory is kept and the folder name becomes the output box text alone.
                        // Otherwise RelativeFolderPath stays empty.
                        if (IncludeAllFiles || fileName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                sourceLength = strSourceDirectory.Length;
                                sourcePath = srcMboxFiles[fileIndex].ToString();
                                // The +1 also drops the separator after the source directory:
                                // "C:\src" (6 chars) and "C:\src\a\b.mbox" give "a\b.mbox". A path
                                // no longer than the directory makes Substring throw, and the
                                // catch below skips the file.
                                RelativeFolderPath = sourcePath.Substring(sourceLength + 1);
                                targetName = outputPathBox.Text.ToString();
                                if (MergeIntoSingleFolderCheckBox.Checked)
                                {
                                    // In merge mode the first segment, up to the first
                                    // StringTable.aO() separator, is cut off, so sub-folders are
                                    // rebuilt under the mailbox root. A file with no separator in
                                    // its relative path is skipped.
                                    subFolderIndex = RelativeFolderPath.IndexOf(StringTable.aO());
                                    if (subFolderIndex != -1)
                                    {
                                        RelativeFolderPath = RelativeFolderPath.Substring(subFolderIndex + 1);
                                    } else
                                    {
                                        fileIndex++;
                                        continue;
                                    }
                                }
                            } catch (System.Exception)
                            {
                                fileIndex++;
                                continue;
                            }
                        }
                        CurrentTargetName = targetName;
                        // The else-if tests the exact opposite, so exactly one branch runs for
                        // each file.
                        if (!ImpersonateUsersCheckBox.Checked)
                        {
                            client = Client;
                            // The root URI comes from the shared mailboxInfo field. In the
                            // impersonation branch that field is overwritten with the user's
                            // mailbox and stays that way after the file.
                            rootUri = mailboxInfo.RootUri;
                            if (MergeIntoSingleFolderCheckBox.Checked)
                            {
                                // Merging writes straight into the mailbox root, so no named
                                // folder is looked up or created.
                                TargetFolder = client.GetFolderInfo(rootUri);
                            } else
                            {
                                // FolderExists fills TargetFolder through its out parameter. A
                                // null result means no folder by that name under the root, and one
                                // is created. Later files with the same targetName therefore reuse
                                // that folder.
                                client.FolderExists(rootUri, targetName, out TargetFolder);
                                if (TargetFolder == null) TargetFolder = client.CreateFolder(rootUri, targetName);
                            }
                        } else if (ImpersonateUsersCheckBox.Checked)
                        {
                            try
                            {
                                mailbox = string.Empty;
                                userFolder = srcMboxFiles[fileIndex].ToString();
                                userFolder = userFolder.Substring(strSourceDirectory.Length + 1);
                                userSeparatorIndex = userFolder.IndexOf('\\');
                                if (userSeparatorIndex != -1)
                                {
                                    userFolder = userFolder.Substring(0, userSeparatorIndex);
                                }
                                // A segment equal to StringTable.aj() has no user to map to and is
                                // skipped.
                                if (userFolder == StringTable.aj()) { fileIndex++; continue; }
                                nameIndex = 0;
                                // FolderNames and MailboxAddresses are parallel lists, and the
                                // first name that matches supplies the mailbox address. A match is
                                // either string starting with the other, ignoring case. So "user1"
                                // matches a name "user1_archive", and a name "user" matches folder
                                // "user1".
                                while (nameIndex < FolderNames.Count)
                                {
                                    try
                                    {
                                        // The second IndexOf counts userFolder.Length characters
                                        // of the list name. When that name is shorter than
                                        // userFolder, it throws unless the first test already
                                        // matched. The empty catch then moves on to the next name.
                                        if (userFolder.IndexOf(FolderNames[nameIndex], 0, userFolder.Length, System.StringComparison.OrdinalIgnoreCase) == 0 || FolderNames[nameIndex].IndexOf(userFolder, 0, userFolder.Length, System.StringComparison.OrdinalIgnoreCase) == 0)
                                        {
                                            mailbox = MailboxAddresses[nameIndex];
                                            break;
                                        }
                                    } catch
                                    {
                                    }
                                    nameIndex++;
                                }
                                // When no name matched, mailbox is still the empty string.
                                // Comparing it with StringTable.bF() decides whether the file is
                                // processed or skipped.
                                if (mailbox != StringTable.bF())
                                {
                                    try
                                    {
                                        try
                                        {
                                            // A failed impersonation is ignored. GetMailboxInfo
                                            // below then decides whether the file goes on; if it
                                            // throws, the file is skipped.
                                            Client.ImpersonateUser(Aspose.Email.Clients.Exchange.WebService.ItemChoice.SmtpAddress, mailbox);
                                        } catch (System.Exception)
                                        {
                                        }
                                        userMailboxInfo = Client.GetMailboxInfo(mailbox);
                                        mailboxInfo = userMailboxInfo;
                                        userMailbox = mailbox;
                                        // Only a change of mailbox writes the pair of log lines:
                                        // the source folder, then the address.
                                        if (userMailbox != currentMailbox)
                                        {
                                            if (userMailbox.Length > 0)
                                            {
                                                try
                                                {
                                                    logText = StringTable.StringAt609() + StringTable.StringAt511() + userFolder;
                                                    this.AppendLogEntry(logText);
                                                    logText = StringTable.StringAt613() + StringTable.StringAt511() + userMailbox;
                                                    this.AppendLogEntry(logText);
                                                } catch
                                                {
                                                }
                                            }
                                            currentMailbox = userMailbox;
                                        }
                                    } catch (System.Exception)
                                    {
                                        fileIndex++;
                                        continue;
                                    }
                                } else
                                {
                                    fileIndex++;
                                    continue;
                                }
                                // Same folder choice as the signed-in branch, but rooted at the
                                // impersonated user's mailbox. mailboxInfo was just replaced.
                                userClient = Client;
                                userRootUri = mailboxInfo.RootUri;
                                if (MergeIntoSingleFolderCheckBox.Checked)
                                {
                                    TargetFolder = userClient.GetFolderInfo(userRootUri);
                                } else
                                {
                                    userClient.FolderExists(userRootUri, targetName, out TargetFolder);
                                    if (TargetFolder == null) TargetFolder = userClient.CreateFolder(userRootUri, targetName);
                                }
                            } catch
                            {
                                // Without this user's folder the items would go to the previous
                                // file's one: the run ends with the message below, as it does
                                // without impersonation.
                                throw;
                            }
                        }
                        // CheckPstSize reads CurrentSourcePath to name the top folder of a new
                        // split store.
                        CurrentSourcePath = srcMboxFiles[fileIndex].ToString();
                        // The call gets the Exchange folder and this file's relative path. Its PST
                        // folder argument is null, and it is the only call here with mode 24.
                        ReadFolderStructure(24, null, StringTable.aj(), srcMboxFiles[fileIndex].ToString(), StringTable.aj(), TargetFolder, null, null, null, RelativeFolderPath, srchItemDB[fileIndex]);
                    } catch (System.Exception ex)
                    {
                        // Any failure for one file ends the whole run: the message is shown, the
                        // controls are reset and the method returns before the summary.
                        System.Windows.Forms.MessageBox.Show(ex.Message);
                        ResetControlState();
                        return;
                    }
                    fileIndex++;
                }
                // Nothing in this method sets CurrentPst. It is disposed here if an earlier step
                // left one open.
                if (CurrentPst != null) CurrentPst.Dispose();
                string message;
                // The first part of the message is the cancelled text or the finished text, by the
                // same flag the loop checked.
                if (cancelRequested) message = StringTable.StringAt580(); else message = StringTable.StringAt581();
                string targetPath = outputPathBox.Text.Trim();
                // In merge mode items went to the mailbox root, so no target path is added to the
                // message and log.
                if (MergeIntoSingleFolderCheckBox.Checked) targetPath = string.Empty;
                message = message + StringTable.StringAt614() + targetPath;
                string reportPath;
                try
                {
                    string summaryText = StringTable.StringAt615() + targetPath;
                    this.AppendLogEntry(summaryText);
                    // The log ends with a cancelled or finished line, matching the message chosen
                    // above. Logging failures are ignored so the message boxes still appear.
                    if (cancelRequested) this.AppendLogEntry(StringTable.StringAt584()); else this.AppendLogEntry(StringTable.StringAt585());
                } catch
                {
                }
                // The controls are reset before the message boxes, which block until the user
                // closes them.
                ResetControlState();
                TopMostMessageBox.Show(message, MessageBoxTitle);
                if (ShowSummaryMessage)
                {
                    message = StringTable.StringAt586();
                    TopMostMessageBox.Show(message, MessageBoxTitle);
                }
                // The report file under OutputDirectory is opened with the StringTable program
                // only if it exists on disk.
                reportPath = OutputDirectory + StringTable.BG();
                if (File.Exists(reportPath)) Process.Start(StringTable.StringAt587(), reportPath);
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                ResetControlState();
            }
        }

        /// <summary>
        /// Fills the caller's seven strings for presets 1 to 8. Any other PresetIndex leaves all
        /// seven as they were. label5 is assigned only by preset 1, so for presets 2 to 8 it keeps
        /// the caller's value. Several presets share entries: 3, 5 and 6 share label6, 5 and 6
        /// share label7, and 4 and 7 share label6.
        /// </summary>
        private void LoadPresetLabels(ref string label1, ref string label2, ref string label3, ref string label4, ref string label5, ref string label6, ref string label7)
        {
            if (PresetIndex == 1)
            {
                label1 = StringTable.StringAt616();
                label2 = StringTable.StringAt617();
                label3 = StringTable.StringAt618();
                label4 = StringTable.StringAt619();
                label5 = StringTable.StringAt620();
                label6 = StringTable.StringAt621();
                label7 = StringTable.StringAt622();
            } else if (PresetIndex == 2)
            {
                label1 = StringTable.StringAt623();
                label2 = StringTable.StringAt624();
                label3 = StringTable.StringAt625();
                label4 = StringTable.StringAt626();
                label6 = StringTable.StringAt627();
                label7 = StringTable.StringAt628();
            } else if (PresetIndex == 3)
            {
                label1 = StringTable.StringAt629();
                label2 = StringTable.StringAt630();
                label3 = StringTable.StringAt631();
                label4 = StringTable.StringAt632();
                label6 = StringTable.StringAt633();
                label7 = StringTable.StringAt634();
            } else if (PresetIndex == 4)
            {
                label1 = StringTable.StringAt635();
                label2 = StringTable.StringAt636();
                label3 = StringTable.StringAt637();
                label4 = StringTable.StringAt638();
                label6 = StringTable.StringAt639();
                label7 = StringTable.StringAt640();
            } else if (PresetIndex == 5)
            {
                label1 = StringTable.StringAt641();
                label2 = StringTable.StringAt642();
                label3 = StringTable.StringAt643();
                label4 = StringTable.StringAt644();
                label6 = StringTable.StringAt633();
                label7 = StringTable.StringAt645();
            } else if (PresetIndex == 6)
            {
                label1 = StringTable.StringAt646();
                label2 = StringTable.StringAt647();
                label3 = StringTable.StringAt648();
                label4 = StringTable.StringAt649();
                label6 = StringTable.StringAt633();
                label7 = StringTable.StringAt645();
            } else if (PresetIndex == 7)
            {
                label1 = StringTable.StringAt650();
                label2 = StringTable.StringAt651();
                label3 = StringTable.StringAt652();
                label4 = StringTable.StringAt653();
                label6 = StringTable.StringAt639();
                label7 = StringTable.StringAt654();
            } else if (PresetIndex == 8)
            {
                label1 = StringTable.StringAt655();
                label2 = StringTable.StringAt656();
                label3 = StringTable.StringAt657();
                label4 = StringTable.StringAt658();
                label6 = StringTable.StringAt659();
                label7 = StringTable.StringAt660();
            }
        }

        /// <summary>
        /// Writes every source file into Unicode PST stores via ReadFolderStructure. There is one
        /// store at the output path, or, per file, one store for each FolderNames match. Unlike the
        /// Exchange upload, a failure on one file is swallowed and the loop moves on. CurrentPst,
        /// CurrentPstPath, CurrentPstFilePath and PstDisplayName are shared with CheckPstSize,
        /// which may swap the store during a file.
        /// </summary>
        private void ConvertToPst()
        {
            try
            {
                // In single-store mode the store is created once, before the loop, and named after
                // SaveDialog.FileName. In per-file mode stores are created inside the loop as
                // names change.
                if (!CreatePstPerFileCheckBox.Checked)
                {
                    CurrentPstPath = outputPathBox.Text;
                    CurrentPstFilePath = CurrentPstPath;
                    PstDisplayName = SaveDialog.FileName;
                    CurrentPst = Aspose.Email.Storage.Pst.PersonalStorage.Create(outputPathBox.Text.Trim(), Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                    CurrentPst.Store.ChangeDisplayName(PstDisplayName);
                }
                // The FolderNames match of the previous file. Consecutive files with the same
                // match are written into the same store.
                string previousName = string.Empty;
                int fileIndex = 0;
                Aspose.Email.Storage.Pst.FolderInfo rootFolder;
                string folderName;
                int separatorIndex, nameIndex, folderIndex;
                string candidateName, pstPath, displayName;
                int suffixIndex, sourceLength;
                string sourcePath;
                while (fileIndex < srcMboxFiles.Count)
                {
                    try
                    {
                        if (cancelRequested)
                        {
                            break;
                        }
                        // rootFolder is reset for each file. A file that fails the filter below
                        // reaches ReadFolderStructure with a null folder and an empty relative
                        // path.
                        rootFolder = null;
                        folderName = string.Empty;
                        separatorIndex = srcMboxFiles[fileIndex].ToString().LastIndexOf('\\');
                        if (separatorIndex != -1)
                        {
                            folderName = srcMboxFiles[fileIndex].ToString().Substring(separatorIndex + 1);
                        }
                        RelativeFolderPath = string.Empty;
                        if (IncludeAllFiles || folderName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (CreatePstPerFileCheckBox.Checked)
                            {
                                try
                                {
                                    folderName = StringTable.aj();
                                    nameIndex = -1;
                                    for (folderIndex = 0; folderIndex < FolderNames.Count; folderIndex++)
                                    {
                                        candidateName = FolderNames[folderIndex];
                                        if (srcMboxFiles[fileIndex].ToString().IndexOf(candidateName, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                        {
                                            nameIndex = srcMboxFiles[fileIndex].ToString().IndexOf(candidateName, 0, StringComparison.OrdinalIgnoreCase);
                                            folderName = candidateName;
                                            try
                                            {
                                                RelativeFolderPath = srcMboxFiles[fileIndex].ToString().Substring(nameIndex);
                                                // Only the matched name itself is cut off the front,
                                                // whatever its casing in the path. That leaves the
                                                // path beneath the match, minus its leading separator.
                                                RelativeFolderPath = RelativeFolderPath.Substring(folderName.Length);
                                                // Only a separator at the very start is removed. One
                                                // later in the path stays as the folder separator.
                                                if (RelativeFolderPath.IndexOf(StringTable.aO()) == 0)
                                                {
                                                    RelativeFolderPath = RelativeFolderPath.Substring(1);
                                                }
                                            } catch
                                            {
                                            }
                                            break;
                                        }
                                    }
                                    // A path containing none of the names has no store to go to
                                    // and is skipped.
                                    if (folderName == StringTable.aj())
                                    {
                                        fileIndex++;
                                        continue;
                                    }
                                    // A new store starts whenever the match differs from the
                                    // previous file's. previousName is stored before any suffix is
                                    // added, so the next file with the same match still compares
                                    // equal.
                                    if (previousName != folderName)
                                    {
                                        previousName = folderName;
                                        if (CurrentPst != null) CurrentPst.Dispose();
                                        // The last four characters of the output box text are
                                        // dropped, treated as the extension. "D:\out\mail.pst"
                                        // gives "D:\out\mail" plus StringTable.ds(), the name and
                                        // StringAt475(). Text under four characters throws, the
                                        // empty catch below swallows it, and rootFolder stays
                                        // null.
                                        pstPath = outputPathBox.Text.Substring(0, outputPathBox.Text.Length - 4);
                                        pstPath = pstPath + StringTable.ds() + folderName + StringTable.StringAt475();
                                        // An existing file gets a numbered name instead. This
                                        // happens, for example, when a name comes back after a
                                        // different one, because previousName only remembers the
                                        // file just before.
                                        if (File.Exists(pstPath))
                                        {
                                            string baseName = folderName;
                                            // Suffixes 0 to 99 are tried in order, and the first
                                            // free name is kept. If all 100 exist, pstPath is left
                                            // at the suffix-99 name.
                                            for (suffixIndex = 0; suffixIndex < 100; suffixIndex++)
                                            {
                                                pstPath = outputPathBox.Text.Substring(0, outputPathBox.Text.Length - 4);
                                                // folderName now carries the suffix, so the display
                                                // name below shows it too.
                                                folderName = baseName + StringTable.ds() + suffixIndex.ToString();
                                                pstPath = pstPath + StringTable.ds() + folderName + StringTable.StringAt475();
                                                if (!File.Exists(pstPath))
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        displayName = SaveDialog.FileName + StringTable.ds() + folderName;
                                        CurrentPstPath = pstPath;
                                        CurrentPstFilePath = CurrentPstPath;
                                        PstDisplayName = displayName;
                                        CurrentPst = Aspose.Email.Storage.Pst.PersonalStorage.Create(pstPath.Trim(), Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                                        CurrentPst.Store.ChangeDisplayName(displayName);
                                        rootFolder = CurrentPst.RootFolder;
                                    } else
                                    {
                                        rootFolder = CurrentPst.RootFolder;
                                    }
                                } catch
                                {
                                }
                            } else
                            {
                                // In single-store mode every file shares the store's root. The
                                // relative path is what follows the source directory and its
                                // separator; a path too short to cut is skipped.
                                rootFolder = CurrentPst.RootFolder;
                                try
                                {
                                    sourceLength = strSourceDirectory.Length;
                                    sourcePath = srcMboxFiles[fileIndex].ToString();
                                    RelativeFolderPath = sourcePath.Substring(sourceLength + 1);
                                } catch (System.Exception)
                                {
                                    fileIndex++;
                                    continue;
                                }
                            }
                        }
                        // Mode 0 with a PST folder and no Exchange folder, unlike the mode-24
                        // upload call. Errors from this call are swallowed by the catch below.
                        ReadFolderStructure(0, rootFolder, StringTable.aj(), srcMboxFiles[fileIndex].ToString(), StringTable.aj(), null, null, null, null, RelativeFolderPath, srchItemDB[fileIndex]);
                    } catch
                    {
                    }
                    fileIndex++;
                }
                // Closes the last store written: the single store, or the most recent per-file or
                // split store.
                if (CurrentPst != null) CurrentPst.Dispose();
                string message;
                if (cancelRequested) message = StringTable.StringAt580(); else message = StringTable.StringAt581();
                string targetPath = outputPathBox.Text.Trim();
                // In per-file or suffix mode the reported path drops the last four characters and
                // adds StringTable.StringAt661(), since the stores carry names other than the
                // output path.
                if (CreatePstPerFileCheckBox.Checked || AppendSuffixCheckBox.Checked)
                {
                    targetPath = targetPath.Substring(0, targetPath.Length - 4);
                    targetPath += StringTable.StringAt661();
                }
                message = message + StringTable.StringAt582() + targetPath;
                string outputFolder;
                int lastSeparator;
                string reportPath;
                try
                {
                    string summaryText = StringTable.StringAt583() + targetPath;
                    this.AppendLogEntry(summaryText);
                    if (cancelRequested) this.AppendLogEntry(StringTable.StringAt584()); else this.AppendLogEntry(StringTable.StringAt585());
                } catch
                {
                }
                outputFolder = string.Empty;
                // The directory part of the output path, with its trailing backslash, is opened
                // after the report. Without a backslash it stays empty, Directory.Exists returns
                // false and nothing is opened.
                lastSeparator = outputPathBox.Text.LastIndexOf('\\');
                if (lastSeparator != -1)
                {
                    outputFolder = outputPathBox.Text;
                    outputFolder = outputFolder.Remove(lastSeparator + 1);
                }
                ResetControlState();
                TopMostMessageBox.Show(message, MessageBoxTitle);
                if (ShowSummaryMessage)
                {
                    message = StringTable.StringAt586();
                    TopMostMessageBox.Show(message, MessageBoxTitle);
                }
                reportPath = OutputDirectory + StringTable.BG();
                if (File.Exists(reportPath)) Process.Start(StringTable.StringAt587(), reportPath);
                if (Directory.Exists(outputFolder)) Process.Start(StringTable.StringAt587(), outputFolder);
            } catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                ResetControlState();
            }
        }

        /// <summary>
        /// Measures the PST file currently on disk. Once it passes the chosen limit, writing moves
        /// to a new numbered store, with the same folder path rebuilt so the caller continues at
        /// the same place. Every error is swallowed, so a failed check or split leaves the caller
        /// writing where it was.
        /// </summary>
        public void CheckPstSize(ref Aspose.Email.Storage.Pst.FolderInfo writeFolder, string strTreePath, string strCurrentFolder)
        {
            try
            {
                long fileSize = new FileInfo(CurrentPstFilePath).Length;
                // The limits are 2^31 bytes (2 GiB) for index 0, 5 GiB for index 1 and 10 GiB for
                // index 2. Any other index keeps the 2 GiB default.
                long sizeLimit = 2147483648L;
                if (PstSizeLimitIndex == 0)
                {
                    sizeLimit = 2147483648L;
                } else if (PstSizeLimitIndex == 1)
                {
                    sizeLimit = 5368709120L;
                } else if (PstSizeLimitIndex == 2)
                {
                    sizeLimit = 10737418240L;
                }
                // Strictly greater: a file exactly at the limit is not split.
                if (fileSize > sizeLimit)
                {
                    SplitOccurred = true;
                    // The count is never reset here, so each split in a run takes the next number.
                    // A store based on "D:\out\mail.pst" at count 2 becomes "D:\out\mail" + Bz() +
                    // "2" + StringAt475().
                    PstSplitCount++;
                    // Built from CurrentPstPath, the first store's path, not the last split's.
                    // That gives names like mail + Bz() + 2 rather than stacked suffixes.
                    string newPstPath = CurrentPstPath;
                    newPstPath = newPstPath.Remove(newPstPath.Length - 4, 4);
                    newPstPath = newPstPath + StringTable.Bz() + PstSplitCount.ToString() + StringTable.StringAt475();
                    // The next store is created before the current one is disposed: when it cannot
                    // be created, the caller goes on writing into the current store, and the next
                    // message tries the next file name.
                    Aspose.Email.Storage.Pst.PersonalStorage nextPst = Aspose.Email.Storage.Pst.PersonalStorage.Create(newPstPath, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                    CurrentPst.Dispose();
                    CurrentPst = nextPst;
                    // Only the measured path moves to the new file. CurrentPstPath keeps the base
                    // name that the next split is built from.
                    CurrentPstFilePath = newPstPath;
                    // The display name follows the same scheme: the stored name, Bz() and the
                    // split count.
                    string displayName = PstDisplayName + StringTable.Bz() + PstSplitCount.ToString();
                    CurrentPst.Store.ChangeDisplayName(displayName);
                    // The new store's top folder is named after the file-name part of
                    // CurrentSourcePath. Without a backslash it is the empty string.
                    string sourceName = string.Empty;
                    int separatorIndex = CurrentSourcePath.LastIndexOf('\\');
                    if (separatorIndex != -1)
                    {
                        sourceName = CurrentSourcePath.Substring(separatorIndex + 1);
                    }
                    try
                    {
                        // If this fails, writeFolder and LastFolder keep their old values, and the
                        // walk below starts from there.
                        writeFolder = CurrentPst.RootFolder.AddSubFolder(sourceName);
                        LastFolder = writeFolder;
                    } catch
                    {
                    }
                    try
                    {
                        // This walks strCurrentFolder one backslash-separated segment at a time.
                        // It reuses folders that already exist and creates missing ones, so
                        // writeFolder ends at the same relative folder inside the new PST.
                        // Because the parameter is by ref, the caller continues writing into that
                        // folder.
                        string remainingPath = strCurrentFolder;
                        // Seeded with a value other than -1 so the loop body runs at least once.
                        separatorIndex = 1;
                        while (separatorIndex != -1)
                        {
                            // For "Inbox\Projects" the first pass handles "Inbox", and the
                            // remaining "Projects" goes to the last-segment branch, which ends the
                            // loop. An empty strCurrentFolder goes straight to that branch with an
                            // empty name.
                            separatorIndex = remainingPath.IndexOf('\\');
                            if (separatorIndex != -1)
                            {
                                string folderPart = remainingPath.Substring(0, separatorIndex);
                                Aspose.Email.Storage.Pst.FolderInfo existingFolder = writeFolder.GetSubFolder(folderPart);
                                if (existingFolder == null) writeFolder = writeFolder.AddSubFolder(folderPart); else writeFolder = existingFolder;
                                remainingPath = remainingPath.Remove(0, separatorIndex + 1);
                            } else
                            {
                                Aspose.Email.Storage.Pst.FolderInfo leafFolder = writeFolder.GetSubFolder(remainingPath);
                                if (leafFolder == null)
                                {
                                    writeFolder = writeFolder.AddSubFolder(remainingPath);
                                } else writeFolder = leafFolder;
                                break;
                            }
                        }
                    } catch
                    {
                    }
                }
            } catch
            {
            }
        }

        /// <summary>
        /// This builds one comma-separated row with every field wrapped in double quotes. A field
        /// that throws is written as empty quotes, so the row always has the same number of
        /// columns. A quote inside a value is doubled; the body and the addresses drop theirs.
        /// </summary>
        private string BuildMessageRow(Aspose.Email.Mapi.MapiMessage message, Aspose.Email.MailMessage mailMessage, string outputFolder)
        {
            // Columns in order: delivery time, subject, body, sender, To, Cc, attachment names and
            // attachment folder. Every field is followed by a comma, so the row ends with one.
            string row = string.Empty;
            try
            {
                char quote = '"';
                char comma = ',';
                try
                {
                    // DateTime.ToString uses the current culture's format, so the text depends on
                    // the machine's regional settings.
                    DateTime deliveryTime = message.DeliveryTime;
                    row = string.Concat(new string[] { row, quote.ToString(), deliveryTime.ToString(), quote.ToString(), comma.ToString() });
                } catch
                {
                    row = string.Concat(row, quote.ToString(), quote.ToString(), comma.ToString());
                }
                try
                {
                    row = string.Concat(new string[] { row, quote.ToString(), CsvText(message.Subject), quote.ToString(), comma.ToString() });
                } catch
                {
                    row = string.Concat(row, quote.ToString(), quote.ToString(), comma.ToString());
                }
                try
                {
                    string body = message.Body;
                    // Occurrences of StringTable.StringAt663() are replaced with StringTable.aj()
                    // before the length check. The length is therefore measured after the
                    // replacement.
                    body = body.Replace(StringTable.StringAt663(), StringTable.aj());
                    // The body is capped at 32,500 characters. A 40,000-character body keeps its
                    // first 32,500, and the rest is dropped.
                    if (body.Length > 32500) body = body.Remove(32500);
                    row = string.Concat(new string[] { row, quote.ToString(), body, quote.ToString(), comma.ToString() });
                } catch
                {
                    row = string.Concat(row, quote.ToString(), quote.ToString(), comma.ToString());
                }
                try
                {
                    // Sender, To and Cc all get the same two replacements: StringAt663() becomes
                    // aj(), and StringAt664() becomes StringAt665().
                    string sender = message.SenderEmailAddress;
                    sender = sender.Replace(StringTable.StringAt663(), StringTable.aj());
                    sender = sender.Replace(StringTable.StringAt664(), StringTable.StringAt665());
                    row = string.Concat(new string[] { row, quote.ToString(), sender, quote.ToString(), comma.ToString() });
                } catch
                {
                    row = string.Concat(row, quote.ToString(), quote.ToString(), comma.ToString());
                }
                try
                {
                    string toText = message.DisplayTo;
                    toText = toText.Replace(StringTable.StringAt663(), StringTable.aj());
                    toText = toText.Replace(StringTable.StringAt664(), StringTable.StringAt665());
                    row = string.Concat(new string[] { row, quote.ToString(), toText, quote.ToString(), comma.ToString() });
                } catch
                {
                    row = string.Concat(row, quote.ToString(), quote.ToString(), comma.ToString());
                }
                try
                {
                    string ccText = message.DisplayCc;
                    ccText = ccText.Replace(StringTable.StringAt663(), StringTable.aj());
                    ccText = ccText.Replace(StringTable.StringAt664(), StringTable.StringAt665());
                    row = string.Concat(new string[] { row, quote.ToString(), ccText, quote.ToString(), comma.ToString() });
                } catch
                {
                    row = string.Concat(row, quote.ToString(), quote.ToString(), comma.ToString());
                }
                try
                {
                    string attachmentNames = string.Empty;
                    // For each attachment the name comes from LongFileName, then DisplayName, then
                    // FileName, whichever is first non-null. Empty names are left out, and each
                    // kept name is followed by StringTable.StringAt665().
                    foreach (Aspose.Email.Mapi.MapiAttachment attachment in message.Attachments)
                    {
                        string attachmentName = string.Empty;
                        if (attachment.LongFileName != null) attachmentName = attachment.LongFileName; else if (attachment.DisplayName != null) attachmentName = attachment.DisplayName; else if (attachment.FileName != null) attachmentName = attachment.FileName;
                        if (attachmentName.Length > 0)
                        {
                            attachmentNames += attachmentName;
                            attachmentNames += StringTable.StringAt665();
                        }
                    }
                    row = string.Concat(new string[] { row, quote.ToString(), CsvText(attachmentNames), quote.ToString(), comma.ToString() });
                } catch
                {
                    row = string.Concat(row, quote.ToString(), quote.ToString(), comma.ToString());
                }
                try
                {
                    string attachmentFolder = string.Empty;
                    // Saves every attachment into one folder: outputFolder plus
                    // StringTable.StringAt666(). That folder is reported only if at least one save
                    // succeeded. A failed save skips that attachment alone.
                    foreach (Aspose.Email.Mapi.MapiAttachment attachment in message.Attachments)
                    {
                        string attachmentName = string.Empty;
                        if (attachment.LongFileName != null) attachmentName = attachment.LongFileName; else if (attachment.DisplayName != null) attachmentName = attachment.DisplayName; else if (attachment.FileName != null) attachmentName = attachment.FileName;
                        try
                        {
                            // attachmentName starts as the empty string and is never set to null
                            // here. An empty name is skipped by the file-name check below.
                            if (attachmentName != null)
                            {
                                string saveFolder = outputFolder + StringTable.StringAt666();
                                // Only the last path segment of the name is used. For example,
                                // "dir\report.pdf" is saved as "report.pdf".
                                string entryName = Path.GetFileName(attachmentName);
                                if (string.IsNullOrEmpty(entryName) || entryName == "." || entryName == "..") continue;
                                // The trailing separator keeps a sibling folder from passing the
                                // prefix test. "C:\out\att\" is not a prefix of
                                // "C:\out\attX\f.txt", although "C:\out\att" would be.
                                string folderFullPath = Path.GetFullPath(saveFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                                string targetFile = Path.GetFullPath(saveFolder + StringTable.aO() + entryName);
                                if (!targetFile.StartsWith(folderFullPath, StringComparison.OrdinalIgnoreCase)) continue;
                                // The folder is created only when the first attachment is about to
                                // be saved. Messages without attachments create nothing.
                                if (!Directory.Exists(saveFolder)) Directory.CreateDirectory(saveFolder);
                                attachment.Save(targetFile);
                                attachmentFolder = saveFolder;
                            }
                        } catch
                        {
                        }
                    }
                    row = string.Concat(new string[] { row, quote.ToString(), CsvText(attachmentFolder), quote.ToString(), comma.ToString() });
                } catch
                {
                    row = string.Concat(row, quote.ToString(), quote.ToString(), comma.ToString());
                }
            } catch
            {
            }
            return row;
        }

        /// <summary>
        /// The calendar row follows the same rule: quoted fields (a quote in a value doubled), with
        /// empty quotes when a value throws.
        /// </summary>
        private string BuildCalendarRow(Aspose.Email.Mapi.MapiCalendar calendar)
        {
            // Columns: subject, start, end, all-day, reminder flag, reminder file, two empty
            // columns, billing, first category, location and mileage. The row ends with a comma.
            string row = string.Empty;
            try
            {
                char quote = '"';
                char comma = ',';
                try
                {
                    row = string.Concat(new string[] { row, quote.ToString(), CsvText(calendar.Subject), quote.ToString(), comma.ToString() });
                } catch
                {
                    row = string.Concat(row, quote.ToString(), quote.ToString(), comma.ToString());
                }
                try
                {
                    // Convert.ToDateTime converts the start value. A value it cannot convert
                    // throws, and the column gets empty quotes.
                    DateTime startDate = Convert.ToDateTime(calendar.StartDate);
                    row = string.Concat(new string[] { row, quote.ToString(), startDate.ToString(), quote.ToString(), comma.ToString() });
                } catch
                {
                    row = string.Concat(row, quote.ToString(), quote.ToString(), comma.ToString());
                }
                try
                {
                    DateTime endDate = Convert.ToDateTime(calendar.EndDate);
                    row = string.Concat(new string[] { row, quote.ToString(), endDate.ToString(), quote.ToString(), comma.ToString() });
                } catch
                {
                    row = string.Concat(row, quote.ToString(), quote.ToString(), comma.ToString());
                }
                try
                {
                    bool isAllDay = calendar.IsAllDay;
                    row = string.Concat(new string[] { row, quote.ToString(), isAllDay.ToString(), quote.ToString(), comma.ToString() });
                } catch
                {
                    row = string.Concat(row, quote.ToString(), quote.ToString(), comma.ToString());
                }
                try
                {
                    bool reminderSet = calendar.ReminderSet;
                    // The reminder column holds one of two fixed StringTable strings rather than
                    // the bool's own text.
                    if (reminderSet) row = string.Concat(new string[] { row, quote.ToString(), StringTable.StringAt667(), quote.ToString(), comma.ToString() }); else row = string.Concat(new string[] { row, quote.ToString(), StringTable.StringAt668(), quote.ToString(), comma.ToString() });
                } catch
                {
                    row = string.Concat(row, quote.ToString(), quote.ToString(), comma.ToString());
                }
                try
                {
                    string reminderFile = calendar.ReminderFileParameter;
                    row = string.Concat(new string[] { row, quote.ToString(), CsvText(reminderFile), quote.ToString(), comma.ToString() });
                } catch
                {
                    row = string.Concat(row, quote.ToString(), quote.ToString(), comma.ToString());
                }
                // The two bare commas add two empty, unquoted columns between the reminder file
                // and billing.
                row += comma.ToString();
                row += comma.ToString();
                try
                {
                    string billing = calendar.Billing;
                    row = string.Concat(new string[] { row, quote.ToString(), CsvText(billing), quote.ToString(), comma.ToString() });
                } catch
                {
                    row = string.Concat(row, quote.ToString(), quote.ToString(), comma.ToString());
                }
                try
                {
                    string[] categories = calendar.Categories;
                    // Only the first category is written. A null or empty array throws here, and
                    // the column gets empty quotes.
                    row = string.Concat(new string[] { row, quote.ToString(), CsvText(categories[0]), quote.ToString(), comma.ToString() });
                } catch
                {
                    row = string.Concat(row, quote.ToString(), quote.ToString(), comma.ToString());
                }
                try
                {
                    string location = calendar.Location;
                    row = string.Concat(new string[] { row, quote.ToString(), CsvText(location), quote.ToString(), comma.ToString() });
                } catch
                {
                    row = string.Concat(row, quote.ToString(), quote.ToString(), comma.ToString());
                }
                try
                {
                    string mileage = calendar.Mileage;
                    row = string.Concat(new string[] { row, quote.ToString(), CsvText(mileage), quote.ToString(), comma.ToString() });
                } catch
                {
                    row = string.Concat(row, quote.ToString(), quote.ToString(), comma.ToString());
                }
            } catch
            {
            }
            return row;
        }
    }
}
