/*
 * Runs the export passes of MainWindow for several output layouts and builds the source tree view.
 * Each Export method walks srcMboxFiles together with the srchItemDB entry at the same index. It
 * picks a destination folder for each item and hands the work to ReadFolderStructure with a format
 * number. Some methods then pack the output with Chilkat zip, Chilkat tar.gz or CreateZipArchive
 * and delete what was packed, before logging, resetting the controls, showing the result and
 * opening the log file and output folder. The scan methods add nodes through sourceTreeView.Invoke
 * into AddTreeNode and read the shared lastAddedNode field right after each call.
 */
using System;
using System.IO;
using System.Data;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using NReco;
using NReco.PdfGenerator;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Permissions;
using Stubs;
using App.Strings;
using Aspose.Email.Storage.Mbox;
using ChilkatTar = Chilkat.Tar;
using ChilkatZip = Chilkat.Zip;
using ChilkatZipEntry = Chilkat.ZipEntry;
using Aspose.Email;
using Aspose.Email.Storage.Pst;
using Aspose.Words;
using System.IO.Compression;

namespace WelneLix
{
    /// <summary>
    /// Main Form (Window) which is diaplayed when the user lauches up the Utility application.
    /// </summary>
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Exports each store with format number 4 and reports the result, without packing. Some
        /// items keep the output root and pass their path relative to strSourceDirectory: every
        /// item when IncludeAllFiles is set, otherwise those whose names start with the StringAt574
        /// text. The other items get a subfolder named after the file, unless
        /// ImpersonateUsersCheckBox is checked.
        /// </summary>
        private void ExportToSubfolders()
        {
            try
            {
                // srcMboxFiles and srchItemDB are read with the same index, so they must hold
                // matching entries in the same order. An item with no srchItemDB entry throws and
                // is skipped by the empty catch below.
                for (int i = 0; i < srcMboxFiles.Count; i++)
                {
                    try
                    {
                        // Cancelling takes effect here, between stores. The loop ends, and the
                        // summary below still runs with the cancelled text.
                        if (cancelRequested)
                        {
                            break;
                        }

                        string fileName = string.Empty;
                        // fileName is only the text after the last backslash. A path without a
                        // backslash leaves it empty.
                        int LastSlash = srcMboxFiles[i].ToString().LastIndexOf('\\');

                        if (LastSlash != -1)
                        {
                            fileName = srcMboxFiles[i].ToString().Substring(LastSlash + 1);
                        }

                        string dest = outputPathBox.Text;
                        // RelativeFolderPath is a field, so it is cleared on every item. Items
                        // taking the else branch then pass an empty relative path, not the
                        // previous item's.
                        RelativeFolderPath = string.Empty;

                        // This is a case-insensitive starts-with test: IndexOf searching from
                        // position 0 must return 0.
                        if (IncludeAllFiles || fileName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                int srcDirectoryLength = strSourceDirectory.Length;
                                string messagePath = srcMboxFiles[i].ToString();
                                // Drops strSourceDirectory plus one separator character. Example:
                                // source C:\in (5 characters) and item C:\in\Inbox\a give
                                // Substring(6) = Inbox\a. An item path shorter than the source
                                // length plus one makes Substring throw, and the item is skipped.
                                RelativeFolderPath = messagePath.Substring(srcDirectoryLength + 1);
                            }
                            catch (Exception errCreateFolder)
                            {
                                // continue skips ReadFolderStructure for this item, and nothing is
                                // logged for it.
                                continue;
                            }
                        }
                        else
                        {
                            if (ImpersonateUsersCheckBox.Checked)
                                dest = outputPathBox.Text;
                            else
                            {
                                // CreateDirectory does nothing when the folder already exists, so
                                // a rerun into the same output reuses each per-file folder.
                                dest = outputPathBox.Text + StringTable.aO() + fileName;
                                Directory.CreateDirectory(dest);
                            }
                        }

                        // Exports this store; the first argument selects the format. An exception
                        // lands in the empty catch below, so one failing store never stops the
                        // others.
                        ReadFolderStructure(4, null, dest, srcMboxFiles[i].ToString(), StringTable.aj(), null, null, null, null, RelativeFolderPath, srchItemDB[i]);
                    }
                    catch
                    {

                    }
                }

                string finalMsg;

                // The result text depends only on cancelRequested. Per-item errors are swallowed
                // and do not change it.
                if (cancelRequested)
                    finalMsg = StringTable.StringAt580();
                else
                    finalMsg = StringTable.StringAt581();

                finalMsg = finalMsg + StringTable.StringAt582() + outputPathBox.Text.Trim();

                // Logging errors are ignored, so the controls are still reset and the user still
                // sees the result.
                try
                {
                    string source = StringTable.StringAt583() + outputPathBox.Text.Trim();
                    this.AppendLogEntry(source);
                    if (cancelRequested)
                        this.AppendLogEntry(StringTable.StringAt584());
                    else
                        this.AppendLogEntry(StringTable.StringAt585());
                }
                catch
                {

                }

                // The output path is read before ResetControlState. The Directory.Exists check and
                // the folder opened at the end use this copy.
                string localDest = outputPathBox.Text;

                ResetControlState();

                TopMostMessageBox.Show(finalMsg, MessageBoxTitle);

                // ShowSummaryMessage adds a second, separate message box with the StringAt586
                // text.
                if (ShowSummaryMessage)
                {
                    finalMsg = StringTable.StringAt586();
                    TopMostMessageBox.Show(finalMsg, MessageBoxTitle);
                }

                // The log file and the output folder are each opened with the StringAt587 program,
                // the log first, and each only if it exists.
                string logPath = OutputDirectory + StringTable.BG();

                if (File.Exists(logPath))
                    Process.Start(StringTable.StringAt587(), logPath);

                if (Directory.Exists(localDest))
                    Process.Start(StringTable.StringAt587(), localDest);
            }
            catch (Exception errPreConversion)
            {
                // Reached only by errors outside the per-item and logging tries, such as
                // ResetControlState or Process.Start throwing. The bare exception text is shown,
                // and the steps after the failing one are skipped.
                MessageBox.Show(errPreConversion.Message);
            }
        }

        /// <summary>
        /// Exports each store with format number 22 into the GetCachedString1078 folder under the
        /// output path. It then tries to pack the GetCachedString1080 folder into a Chilkat zip and
        /// delete the whole output folder. Before the loop, fixed content from EmbeddedData is
        /// written into the output, and each new file or folder is recorded with
        /// OpimExporter.WriteOPIM. Each piece is made only when missing, so a rerun keeps the
        /// earlier files.
        /// </summary>
        private void ExportToZip()
        {
            try
            {
                string dest = outputPathBox.Text;
                string manifestPath;

                // Writes the EmbeddedData.B text to the GetCachedString1073 path and records it as
                // Text. When that file already exists, both the write and its WriteOPIM call are
                // skipped.
                if (!File.Exists(dest + StringTable.GetCachedString1073()))
                {
                    StreamWriter objdmstream = new StreamWriter(dest + StringTable.GetCachedString1073());
                    objdmstream.Write(EmbeddedData.B());
                    // Flush and Close finish the file before WriteOPIM is called on it.
                    objdmstream.Flush();
                    objdmstream.Close();
                    OpimExporter.WriteOPIM(dest + StringTable.GetCachedString1073(), OPIMType.Text);
                }

                // dest now names the GetCachedString1074 folder. It is created and recorded as
                // Directory only the first time.
                dest += StringTable.GetCachedString1074();

                if (!Directory.Exists(dest))
                {
                    Directory.CreateDirectory(dest);
                    OpimExporter.WriteOPIM(dest, OPIMType.Directory);
                }

                manifestPath = dest + StringTable.aO() + StringTable.GetCachedString1075();

                // The EmbeddedData.K bytes are written only when the GetCachedString1075 path
                // under dest is absent. The write goes to dest plus GetCachedString1076, and the
                // file is recorded as Info.
                if (!File.Exists(manifestPath))
                {
                    // FileMode.Create replaces any file already at that path.
                    FileStream objmStream = new FileStream(dest + StringTable.GetCachedString1076(), FileMode.Create, FileAccess.Write);
                    objmStream.Write(EmbeddedData.K(), 0, EmbeddedData.K().Length);
                    objmStream.Close();
                    OpimExporter.WriteOPIM(dest + StringTable.GetCachedString1076(), OPIMType.Info);
                }

                manifestPath = dest + StringTable.aO() + StringTable.r();

                // Same pattern for the PkgInfo file: the test uses the r path under dest, and the
                // EmbeddedData.l bytes go to dest plus GetCachedString1077.
                if (!File.Exists(manifestPath))
                {
                    FileStream objmStream = new FileStream(dest + StringTable.GetCachedString1077(), FileMode.Create, FileAccess.Write);
                    objmStream.Write(EmbeddedData.l(), 0, EmbeddedData.l().Length);
                    objmStream.Close();
                    OpimExporter.WriteOPIM(dest + StringTable.GetCachedString1077(), OPIMType.PkgInfo);
                }

                // dest is rebuilt from the output path, not from the GetCachedString1074 folder,
                // before GetCachedString1078 is appended.
                dest = outputPathBox.Text;
                dest += StringTable.GetCachedString1078();

                if (!Directory.Exists(dest))
                {
                    Directory.CreateDirectory(dest);
                    OpimExporter.WriteOPIM(dest, OPIMType.Directory);
                }

                for (int i = 0; i < srcMboxFiles.Count; i++)
                {
                    try
                    {
                        if (cancelRequested)
                        {
                            break;
                        }

                        string fileName = string.Empty;
                        int LastSlash = srcMboxFiles[i].ToString().LastIndexOf('\\');

                        if (LastSlash != -1)
                        {
                            fileName = srcMboxFiles[i].ToString().Substring(LastSlash + 1);
                        }

                        string downloadsDest = dest;
                        RelativeFolderPath = string.Empty;

                        if (IncludeAllFiles || fileName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                int srcDirectoryLength = strSourceDirectory.Length;
                                string messagePath = srcMboxFiles[i].ToString();
                                RelativeFolderPath = messagePath.Substring(srcDirectoryLength
                                    + 1);
                            }
                            catch (Exception errCreateFolder)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (ImpersonateUsersCheckBox.Checked)
                                downloadsDest = dest;
                            else
                            {
                                // Per-file folders go under the GetCachedString1078 folder. Each
                                // is created and recorded as Directory only when new.
                                downloadsDest = dest + StringTable.aO() + fileName;
                                if (!Directory.Exists(downloadsDest))
                                {
                                    Directory.CreateDirectory(downloadsDest);
                                    OpimExporter.WriteOPIM(downloadsDest, OPIMType.Directory);
                                }
                            }
                        }

                        // Items that pass the name test export straight into the
                        // GetCachedString1078 folder, each with its relative path.
                        ReadFolderStructure(22, null, downloadsDest, srcMboxFiles[i].ToString(), StringTable.aj(), null, null, null, null, RelativeFolderPath, srchItemDB[i]);
                    }
                    catch
                    {
                    }
                }

                // zipWritten becomes true only when the zip was created and the folder was
                // appended. It decides whether the output folder is deleted and which path the
                // message reports.
                bool zipWritten = false;
                // The zip path is the output path text plus GetCachedString1079. The message
                // reports it only when zipWritten ends true.
                string zipPath = outputPathBox.Text + StringTable.GetCachedString1079();

                try
                {
                    // ReportStatusCode(-1) is sent before any zip work. -2 is sent only once the
                    // zip is known to be written.
                    ReportStatusCode(-1);
                    ChilkatZip zip = new ChilkatZip();

                    // When UnlockComponent fails, nothing is written, zipWritten stays false, no
                    // message is shown and the output folder is kept.
                    bool success = zip.UnlockComponent(StringTable.StringAt549());

                    if (success)
                    {
                        success = zip.NewZip(zipPath);

                        if (success)
                        {
                            bool recurse = true;
                            // The GetCachedString1080 folder under the output path is added with
                            // all its subfolders.
                            string directory = outputPathBox.Text + StringTable.GetCachedString1080();
                            success = zip.AppendFiles(directory, recurse);

                            if (success)
                            {
                                zipWritten = true;
                            }
                        }

                        // WriteZipAndClose runs even when NewZip or AppendFiles failed. When it
                        // fails, the output folder is kept and the user is told.
                        success = zip.WriteZipAndClose();

                        // When NewZip or AppendFiles already failed, zipWritten is false, so a
                        // WriteZipAndClose failure shows no message.
                        if (zipWritten && !success)
                        {
                            zipWritten = false;
                            MessageBox.Show(StringTable.GetCachedString1081());
                        }

                        if (zipWritten)
                        {
                            ReportStatusCode(-2);
                            try
                            {
                                // Deletes the whole output folder and its contents. A failed
                                // delete leaves the folder without any message, and the report
                                // still names the zip.
                                Directory.Delete(outputPathBox.Text, true);
                            }
                            catch
                            {

                            }
                        }
                    }
                }
                catch
                {
                    // Any exception from the Chilkat calls lands here. zipWritten keeps the value
                    // it had when the exception was thrown.
                    MessageBox.Show(StringTable.GetCachedString1081());
                }

                string finalMsg;

                if (cancelRequested)
                    finalMsg = StringTable.StringAt580();
                else
                    finalMsg = StringTable.StringAt581();

                if (zipWritten)
                {
                    finalMsg = finalMsg + StringTable.StringAt582() + zipPath;
                }
                else
                {
                    finalMsg = finalMsg + StringTable.StringAt582() + outputPathBox.Text.Trim();
                }

                string fileDirectory = string.Empty;
                if (zipWritten)
                {
                    // With the zip written, the log names and opens the parent of the output path:
                    // the text up to and including its last backslash. Example: C:\out\run gives
                    // C:\out\. With no backslash, fileDirectory stays empty and no folder is
                    // opened.
                    int LastSlash = outputPathBox.Text.LastIndexOf('\\');
                    if (LastSlash != -1)
                    {
                        fileDirectory = outputPathBox.Text.Substring(0);
                        fileDirectory = fileDirectory.Remove(LastSlash + 1);
                    }
                }
                else
                {
                    fileDirectory = outputPathBox.Text;
                }

                try
                {
                    string source = StringTable.StringAt583() + fileDirectory;
                    this.AppendLogEntry(source);
                    if (cancelRequested)
                        this.AppendLogEntry(StringTable.StringAt584());
                    else
                        this.AppendLogEntry(StringTable.StringAt585());
                }
                catch
                {

                }

                ResetControlState();
                TopMostMessageBox.Show(finalMsg, MessageBoxTitle);

                if (ShowSummaryMessage)
                {
                    finalMsg = StringTable.StringAt586();
                    TopMostMessageBox.Show(finalMsg, MessageBoxTitle);
                }

                string logPath = OutputDirectory + StringTable.BG();

                if (File.Exists(logPath))
                    Process.Start(StringTable.StringAt587(), logPath);

                if (Directory.Exists(fileDirectory))
                    Process.Start(StringTable.StringAt587(), fileDirectory);
            }
            catch (Exception errFileMaking)
            {
                MessageBox.Show(errFileMaking.Message);
            }
        }

        /// <summary>
        /// Exports each store with format number 23 into work folders under the output path. Then
        /// it moves one file with MoveFileWithHeader and packs the output folder into a
        /// time-stamped archive with CreateZipArchive. The GetCachedString1088 work subfolder is
        /// deleted only once that archive is made. Unlike the other exports, destPath starts empty
        /// rather than as the output path.
        /// </summary>
        private void ExportToOlm()
        {
            try
            {
                for (int i = 0; i < srcMboxFiles.Count; i++)
                {
                    try
                    {
                        if (cancelRequested)
                        {
                            break;
                        }

                        string fileName = string.Empty;
                        int LastSlash = srcMboxFiles[i].ToString().LastIndexOf('\\');

                        if (LastSlash != -1)
                        {
                            fileName = srcMboxFiles[i].ToString().Substring(LastSlash + 1);
                        }

                        string destPath = string.Empty;
                        RelativeFolderPath = string.Empty;

                        if (IncludeAllFiles || fileName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                int srcDirectoryLength = strSourceDirectory.Length;
                                string messagePath = srcMboxFiles[i].ToString();
                                RelativeFolderPath = messagePath.Substring(srcDirectoryLength
                                    + 1);

                                // Every item that passes the name test goes to the
                                // GetCachedString1082 path, which this branch does not create.
                                destPath = outputPathBox.Text + StringTable.GetCachedString1082();
                            }
                            catch (Exception errCreateFolder)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // With ImpersonateUsersCheckBox checked, all other items share the
                            // GetCachedString1082 folder. Otherwise each gets the output path plus
                            // GetCachedString1083 plus its file name. Either folder is created
                            // only when missing.
                            if (ImpersonateUsersCheckBox.Checked)
                            {
                                destPath = outputPathBox.Text + StringTable.GetCachedString1082();

                                if (!Directory.Exists(destPath))
                                {
                                    Directory.CreateDirectory(destPath);
                                }
                            }
                            else
                            {
                                destPath = outputPathBox.Text + StringTable.GetCachedString1083() + fileName;

                                if (!Directory.Exists(destPath))
                                {
                                    Directory.CreateDirectory(destPath);
                                }
                            }
                        }

                        ReadFolderStructure(23, null, destPath, srcMboxFiles[i].ToString(), StringTable.aj(), null, null, null, null, RelativeFolderPath, srchItemDB[i]);
                    }
                    catch
                    {

                    }
                }

                // Each step after the loop (move, zip, delete) has its own try. A failure to move is
                // not reported; a failure to archive is, and the work subfolder is then kept.
                bool archiveWritten = false;
                try
                {
                    ReportStatusCode(-3);

                    // Moves the GetCachedString1084 path to the GetCachedString1085 path under the
                    // output. This runs after the loop, also after a cancel.
                    string source2 = outputPathBox.Text + StringTable.GetCachedString1084();
                    string destination = outputPathBox.Text + StringTable.GetCachedString1085();

                    MoveFileWithHeader(source2, destination);
                }
                catch
                {
                }

                try
                {
                    // The archive name is GetCachedString1086, then the current local time in the
                    // Bg format, then GetCachedString1087, placed under the output path.
                    string timeNow = DateTime.Now.ToString(StringTable.Bg());
                    string archiveName = StringTable.GetCachedString1086() + timeNow + StringTable.GetCachedString1087();
                    string archivePath = outputPathBox.Text + StringTable.aO() + archiveName;
                    // archiveWritten is set only when CreateZipArchive returns without throwing.
                    CreateZipArchive(outputPathBox.Text, archivePath);
                    archiveWritten = true;
                }
                catch
                {
                    // Shows the same GetCachedString1081 text that the zip export uses for its
                    // failures.
                    MessageBox.Show(StringTable.GetCachedString1081());
                }

                try
                {
                    string workFolder = outputPathBox.Text + StringTable.aO() + StringTable.GetCachedString1088();
                    // ReportStatusCode(-2) is sent whether or not the archive was made.
                    ReportStatusCode(-2);
                    // Only this work subfolder is deleted, once the archive holds it; the archive
                    // and the rest of the output stay.
                    if (archiveWritten)
                        Directory.Delete(workFolder, true);
                }
                catch (Exception ex)
                {

                }

                string finalMsg;

                if (cancelRequested)
                    finalMsg = StringTable.StringAt580();
                else
                    finalMsg = StringTable.StringAt581();

                finalMsg = finalMsg + StringTable.StringAt582() + outputPathBox.Text.Trim();

                try
                {
                    string source = StringTable.StringAt583() + outputPathBox.Text.Trim();
                    this.AppendLogEntry(source);
                    if (cancelRequested)
                        this.AppendLogEntry(StringTable.StringAt584());
                    else
                        this.AppendLogEntry(StringTable.StringAt585());
                }
                catch
                {

                }

                string localDest = outputPathBox.Text;

                ResetControlState();
                TopMostMessageBox.Show(finalMsg, MessageBoxTitle);

                if (ShowSummaryMessage)
                {
                    finalMsg = StringTable.StringAt586();
                    TopMostMessageBox.Show(finalMsg, MessageBoxTitle);
                }

                string logPath = OutputDirectory + StringTable.BG();

                if (File.Exists(logPath))
                    Process.Start(StringTable.StringAt587(), logPath);

                if (Directory.Exists(localDest))
                    Process.Start(StringTable.StringAt587(), localDest);
            }
            catch (Exception errFileDivide)
            {
                MessageBox.Show(errFileDivide.Message);
            }
        }

        /// <summary>
        /// Exports each store with format number 9 and packs the whole output folder into a tar.gz
        /// at tarGzPath with Chilkat. The output folder is deleted once that archive is written.
        /// tarGzPath is a field this method reads but never sets, so it must hold the target before
        /// the call. Every failure in the packing step is silent.
        /// </summary>
        private void ExportToTarGz()
        {
            try
            {
                for (int i = 0; i < srcMboxFiles.Count; i++)
                {
                    try
                    {
                        if (cancelRequested)
                        {
                            break;
                        }

                        string fileName = string.Empty;
                        int LastSlash = srcMboxFiles[i].ToString().LastIndexOf('\\');

                        if (LastSlash != -1)
                        {
                            fileName = srcMboxFiles[i].ToString().Substring(LastSlash + 1);
                        }

                        string dest = outputPathBox.Text;
                        RelativeFolderPath = string.Empty;

                        if (IncludeAllFiles || fileName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                int srcDirectoryLength = strSourceDirectory.Length;
                                string messagePath = srcMboxFiles[i].ToString();
                                RelativeFolderPath = messagePath.Substring(srcDirectoryLength
                                    + 1);
                            }
                            catch (Exception errCreateFolder)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // There is no ImpersonateUsersCheckBox test here. Every item that
                            // fails the name test gets its own per-file folder.
                            dest = outputPathBox.Text + StringTable.aO() + fileName;
                            Directory.CreateDirectory(dest);
                        }

                        ReadFolderStructure(9, null, dest, srcMboxFiles[i].ToString(), StringTable.aj(), null, null, null, null, RelativeFolderPath, srchItemDB[i]);
                    }
                    catch
                    {

                    }
                }

                string outputFolder;
                try
                {
                    outputFolder = outputPathBox.Text;

                    ReportStatusCode(-1);
                    ChilkatTar tarball = new ChilkatTar();

                    bool success = tarball.UnlockComponent(StringTable.StringAt549());
                    if (success)
                    {
                        // The archive format is set from the GetCachedString1089 text before any
                        // directory is added.
                        tarball.WriteFormat = StringTable.GetCachedString1089();

                        // Each Chilkat step must succeed before the next one runs. The output
                        // folder is deleted only after WriteTarGz succeeds.
                        success = tarball.AddDirRoot(outputFolder);

                        if (success)
                        {
                            success = tarball.WriteTarGz(tarGzPath);

                            if (success)
                            {
                                ReportStatusCode(-2);
                                // An exception from the delete falls into the empty catch below,
                                // like any other packing failure.
                                Directory.Delete(outputFolder, true);
                            }
                        }
                    }
                }
                catch
                {

                }

                string finalMsg;

                if (cancelRequested)
                    finalMsg = StringTable.StringAt580();
                else
                    finalMsg = StringTable.StringAt581();

                // The message names the output path text, also when the folder was deleted above.
                finalMsg = finalMsg + StringTable.StringAt582() + outputPathBox.Text.Trim();

                string parentFolder = outputPathBox.Text;
                // The log entry and the opened folder use the parent: the text before the last
                // backslash, without a trailing backslash. Example: C:\out\run gives C:\out. With
                // no backslash, the whole text is kept.
                int LastSlash2 = parentFolder.LastIndexOf('\\');
                if (LastSlash2 != -1)
                {
                    parentFolder = parentFolder.Substring(0, LastSlash2);
                }

                try
                {
                    string source = StringTable.StringAt583() + parentFolder;
                    this.AppendLogEntry(source);
                    if (cancelRequested)
                        this.AppendLogEntry(StringTable.StringAt584());
                    else
                        this.AppendLogEntry(StringTable.StringAt585());
                }
                catch
                {

                }

                ResetControlState();
                TopMostMessageBox.Show(finalMsg, MessageBoxTitle);

                if (ShowSummaryMessage)
                {
                    finalMsg = StringTable.StringAt586();
                    TopMostMessageBox.Show(finalMsg, MessageBoxTitle);
                }

                string logPath = OutputDirectory + StringTable.BG();

                if (File.Exists(logPath))
                    Process.Start(StringTable.StringAt587(), logPath);

                if (Directory.Exists(parentFolder))
                    Process.Start(StringTable.StringAt587(), parentFolder);
            }
            catch (Exception errGZIPFileMaking)
            {
                MessageBox.Show(errGZIPFileMaking.Message);
            }
        }

        /// <summary>
        /// Exports each store with format number 3 and does no packing. Items that fail the name
        /// test always get a per-file folder under the output path, as in the tar.gz export.
        /// </summary>
        private void ExportFlat()
        {
            try
            {
                for (int i = 0; i < srcMboxFiles.Count; i++)
                {
                    try
                    {
                        if (cancelRequested)
                        {
                            break;
                        }

                        string fileName = string.Empty;
                        int LastSlash = srcMboxFiles[i].ToString().LastIndexOf('\\');

                        if (LastSlash != -1)
                        {
                            fileName = srcMboxFiles[i].ToString().Substring(LastSlash
                                + 1);
                            // CurrentFileName is set only when the path has a backslash. Otherwise
                            // it keeps the previous item's name.
                            CurrentFileName = fileName;
                        }

                        string dest = outputPathBox.Text;
                        RelativeFolderPath = string.Empty;

                        if (IncludeAllFiles || fileName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                int srcDirectoryLength = strSourceDirectory.Length;
                                string messagePath = srcMboxFiles[i].ToString();
                                RelativeFolderPath = messagePath.Substring
                                    (srcDirectoryLength + 1);
                            }
                            catch (Exception errCreateFolder)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            dest = outputPathBox.Text + StringTable.aO() + fileName;
                            Directory.CreateDirectory(dest);
                        }

                        ReadFolderStructure(3, null, dest, srcMboxFiles[i].ToString(
                            ), StringTable.aj(), null, null, null, null, RelativeFolderPath, srchItemDB[i]);
                    }
                    catch
                    {
                    }
                }

                string finalMsg;

                if (cancelRequested)
                    finalMsg = StringTable.StringAt580();
                else
                    finalMsg = StringTable.StringAt581();

                finalMsg = finalMsg + StringTable.StringAt582() + outputPathBox.Text.Trim();

                try
                {
                    string source = StringTable.StringAt583() + outputPathBox.Text.Trim();
                    this.AppendLogEntry(source);
                    if (cancelRequested)
                        this.AppendLogEntry(StringTable.StringAt584());
                    else
                        this.AppendLogEntry(StringTable.StringAt585());
                }
                catch
                {
                }

                string localDest = outputPathBox.Text;
                ResetControlState();
                TopMostMessageBox.Show(finalMsg, MessageBoxTitle);

                if (ShowSummaryMessage)
                {
                    finalMsg = StringTable.StringAt586();
                    TopMostMessageBox.Show(finalMsg, MessageBoxTitle);
                }

                string logPath = OutputDirectory + StringTable.BG();

                if (File.Exists(logPath))
                    Process.Start(StringTable.StringAt587(), logPath);

                if (Directory.Exists(localDest))
                    Process.Start(StringTable.StringAt587(), localDest);
            }
            catch (Exception errFolderMaking)
            {
                MessageBox.Show(errFolderMaking.Message);
            }
        }

        /// <summary>
        /// Exports every store through a shared MboxrdStorageWriter. A new writer is opened for
        /// each item without the prefix, on that item's own mbox file.
        /// </summary>
        private void ExportToMboxWriter()
        {
            try
            {
                int sourceLength = strSourceDirectory.Length;
                string fileName = string.Empty;

                int LastSlash;

                for (int i = 0; i < srcMboxFiles.Count; i++)
                {
                    try
                    {
                        if (cancelRequested)
                        {
                            break;
                        }

                        fileName = string.Empty;
                        LastSlash = srcMboxFiles[i].ToString().LastIndexOf('\\');

                        if (LastSlash != -1)
                        {
                            fileName = srcMboxFiles[i].ToString().Substring(LastSlash
                                + 1);
                        }

                        string dest = string.Empty;
                        RelativeFolderPath = string.Empty;

                        // Items passing the name test export into the output root and open no
                        // writer. They keep whatever mboxWriter an earlier item opened, or null
                        // when none did.
                        if (IncludeAllFiles || fileName.IndexOf(StringTable.StringAt574(), 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                int srcDirectoryLength = strSourceDirectory.Length;
                                string messagePath = srcMboxFiles[i].ToString();
                                RelativeFolderPath = messagePath.Substring(
                                    srcDirectoryLength + 1);

                                dest = outputPathBox.Text;
                            }
                            catch (Exception errCreateFolder)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // fileName and LastSlash are computed again here, with the same values
                            // as above.
                            fileName = string.Empty;
                            LastSlash = srcMboxFiles[i].ToString().LastIndexOf('\\');

                            if (LastSlash != -1)
                            {
                                fileName = srcMboxFiles[i].ToString().Substring(
                                    LastSlash + 1);

                                // dest is the output path, aO, the file name and bC.
                                // currentMboxPath is the same without bC, so ReadFolderStructure
                                // gets the folder while the writer gets its own file path.
                                dest = outputPathBox.Text + StringTable.aO() +
                                    fileName + StringTable.bC();

                                // Each store gets its own writer, also when its folder and mbox file
                                // are there from an earlier run: the file is then added to.
                                if (!Directory.Exists(dest))
                                {
                                    Directory.CreateDirectory(dest);
                                }
                                currentMboxPath = outputPathBox.Text + StringTable.aO() +
                                    fileName;

                                // The previous writer is disposed before a new one is made, so
                                // only one is held at a time. This method does not dispose the
                                // last one after the loop.
                                if (mboxWriter != null)
                                {
                                    mboxWriter.Dispose();
                                    mboxWriter = null;
                                }

                                // The second argument is whether the mbox file is already on disk.
                                mboxWriter = new MboxrdStorageWriter(currentMboxPath, File.Exists(currentMboxPath));
                            }
                        }

                        // Format number 12. A store whose path has no backslash takes this call
                        // with an empty dest and no new writer.
                        ReadFolderStructure(12, null, dest, srcMboxFiles[i].ToString(
                            ), StringTable.aj(), null, null, null, null, RelativeFolderPath, srchItemDB[i]);
                    }
                    catch
                    {
                    }
                }

                string finalMsg;

                if (cancelRequested)
                    finalMsg = StringTable.StringAt580();
                else
                    finalMsg = StringTable.StringAt581();

                string dest2 = outputPathBox.Text.Trim();

                // conversionMode 18 selects the GetCachedString1090 text, and any other value the
                // GetCachedString1091 text. Both end with the trimmed output path.
                if (conversionMode == 18)
                    finalMsg = finalMsg + StringTable.GetCachedString1090() + dest2;
                else
                    finalMsg = finalMsg + StringTable.GetCachedString1091() + dest2;

                try
                {
                    string source = StringTable.StringAt583() + outputPathBox.Text.Trim();
                    this.AppendLogEntry(source);
                    if (cancelRequested)
                        this.AppendLogEntry(StringTable.StringAt584());
                    else
                        this.AppendLogEntry(StringTable.StringAt585());
                }
                catch
                {
                }

                string localDest = outputPathBox.Text;
                ResetControlState();
                TopMostMessageBox.Show(finalMsg, MessageBoxTitle);

                if (ShowSummaryMessage)
                {
                    finalMsg = StringTable.StringAt586();
                    TopMostMessageBox.Show(finalMsg, MessageBoxTitle);
                }

                string logPath = OutputDirectory + StringTable.BG();

                if (File.Exists(logPath))
                    Process.Start(StringTable.StringAt587(), logPath);

                if (Directory.Exists(localDest))
                    Process.Start(StringTable.StringAt587(), localDest);
            }
            catch (Exception errMboxCreate)
            {
                MessageBox.Show(errMboxCreate.Message);
            }
        }

        /// <summary>
        /// Returns the text before the last occurrence of the aO text, or the whole path when that
        /// text does not occur. Example: a last occurrence at index 7 returns the first 7
        /// characters.
        /// </summary>
        private string GetParentPath(string path)
        {
            int stringIndex = path.LastIndexOf(StringTable.aO());
            return stringIndex != -1 ? path.Substring(0, stringIndex) : path;
        }

        /// <summary>
        /// Refuses to close while workerThread is set. The worker is suspended while the warning
        /// shows, then resumed, and the close is cancelled. With no worker it asks Yes or No. Yes
        /// deletes tempDirectory and kills the process, and No cancels the close.
        /// </summary>
        private void HandleFormClosing(object sender, FormClosingEventArgs e)
        {
            string strMsgAlert;
            MessageBoxButtons buttons;

            // If anything here throws before e.Cancel is set, the empty catch lets the form close.
            try
            {
                if (workerThread != null)
                {
                    if (workerThread != null)
                        workerThread.Suspend();

                    strMsgAlert = StringTable.GetCachedString1092();
                    buttons = MessageBoxButtons.OK;
                    MessageBox.Show(strMsgAlert, MessageBoxTitle, buttons,
                        MessageBoxIcon.Exclamation);

                    if (workerThread != null)
                        workerThread.Resume();

                    // While a worker exists, the close is always cancelled, so the user can only
                    // close once workerThread is null.
                    e.Cancel = true;
                    return;
                }

                string strMsgCancelAlert = StringTable.GetCachedString1093();
                MessageBoxButtons buttonsYesNoCancel = MessageBoxButtons.YesNo;
                DialogResult result = MessageBox.Show(strMsgCancelAlert, MessageBoxTitle,
                    buttonsYesNoCancel, MessageBoxIcon.Question);

                if (result == DialogResult.Yes)
                {
                    try
                    {
                        // Deletes tempDirectory with all its contents. A failure is ignored, so
                        // the process still ends.
                        Directory.Delete(tempDirectory, true);
                    }
                    catch
                    {
                    }

                    // Kill ends the process at once, so the close does not finish through the
                    // normal form path.
                    Process.GetCurrentProcess().Kill();
                }
                else
                {
                    e.Cancel = true;
                }
            }
            catch
            {

            }
        }

        private void HandleResizeBegin(object sender, System.EventArgs e)
        {

        }

        private void HandleResizeEnd(object sender, System.EventArgs e)
        {
        }

        private void HandleSizeChanged(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Acts only while sourceFolderOption is visible. When checked, the output path becomes the
        /// parent of the source directory and browsing is disabled. When unchecked, a new desktop
        /// folder name is suggested and browsing is enabled. selectedFormat is set to bA in both
        /// cases.
        /// </summary>
        private void OnSourceOptionChanged(object sender, System.EventArgs e)
        {
            if (sourceFolderOption.Visible == true)
            {
                if (sourceFolderOption.Checked == true)
                {
                    // Splits at the last backslash or forward slash. Example: C:\mail\in gives
                    // C:\mail. A source with neither separator is used as it is.
                    int lastSlashIndex = this.strSourceDirectory.ToString().LastIndexOfAny(new char[] { '\\', '/' });
                    if (lastSlashIndex != -1)
                    {
                        this.outputPathBox.Text = this.strSourceDirectory.Substring(0, lastSlashIndex);
                    }
                    else
                        this.outputPathBox.Text = this.strSourceDirectory;

                    selectedFormat = StringTable.bA();
                    browseButton.Enabled = false;
                }
                else
                {
                    // The suggestion joins the desktop path, aO, exportName, Bz and the current
                    // time in the Bg format. Each change therefore suggests a fresh name.
                    string timeNow = System.DateTime.Now.ToString(StringTable.Bg());
                    string suggestedFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                    suggestedFolder = suggestedFolder + StringTable.aO() + exportName + StringTable.Bz() + timeNow;

                    this.outputPathBox.Text = suggestedFolder;
                    selectedFormat = StringTable.bA();
                    browseButton.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Looks for GetCachedString1094 first as a path relative to the current working directory,
        /// then under strInstallationPath. It runs the first one found with launchArguments and
        /// waits for it to exit on this thread, so the form does not respond meanwhile. After that
        /// it calls ForceExport, then ResetOptions. When neither file exists nothing happens, and
        /// any error is swallowed.
        /// </summary>
        private void OnInstallClicked(object sender, EventArgs e)
        {
            try
            {
                string installerPath = this.strInstallationPath + StringTable.aO() + StringTable.GetCachedString1094();

                if (File.Exists(StringTable.GetCachedString1094()))
                {
                    // installerLaunched is set before Process.Start, so it stays true even when
                    // the start throws.
                    installerLaunched = true;
                    Process process = Process.Start(StringTable.GetCachedString1094(), launchArguments);
                    process.WaitForExit();

                    ForceExport();
                    ResetOptions();
                }
                else if (File.Exists(installerPath))
                {
                    installerLaunched = true;
                    Process process = Process.Start(installerPath, launchArguments);
                    process.WaitForExit();

                    ForceExport();
                    ResetOptions();
                }
            }
            catch
            {

            }
        }

        private void OnSourceHelpClicked(object sender, EventArgs e)
        {
            // Unlike the other handlers there is no try here, so an exception from Process.Start
            // is not caught in this method.
            Process.Start(new ProcessStartInfo(StringTable.GetCachedString1095()));
        }

        #region Methods
        /// <summary>
        /// Shows strSource plus the GetCachedString1096 text in statusLabel2. Then it adds a
        /// checked node keyed and labelled by strSource and stores it in lastAddedNode. The
        /// scanners call it through sourceTreeView.Invoke, which returns only after the call has
        /// run on the tree's thread, so lastAddedNode is already set when they read it.
        /// </summary>
        public void AddTreeNode(TreeNode treeNodes, string strSource, int iImage, int yImage)
        {
            statusLabel2.Text = strSource + StringTable.GetCachedString1096();

            // On an empty tree the node goes to the top level whatever treeNodes is, and is then
            // selected and focused. treeNodes is not used in this branch and may be null.
            if (sourceTreeView.Nodes.Count == 0)
            {
                lastAddedNode = sourceTreeView.Nodes.Add(strSource, strSource, iImage, yImage);
                lastAddedNode.Checked = true;
                sourceTreeView.SelectedNode = sourceTreeView.Nodes[0];
                sourceTreeView.Focus();
            }
            else
            {
                // strSource is also the key, which is what lets BuildPathNodes find an existing
                // child with ContainsKey.
                lastAddedNode = treeNodes.Nodes.Add(strSource, strSource, iImage, yImage);
                lastAddedNode.Checked = true;
            }
        }

        /// <summary>
        /// Adds a node for each store file directly in strSource, and one for each subfolder with a
        /// store file anywhere below it. It then recurses into those subfolders. Store files are
        /// those with the GetCachedString1097 extension. Each is opened with ConnectDB, and its
        /// account ids become child nodes through DisplayChildTreeView.
        /// </summary>
        private void ScanDirectoryForStoreFiles(string strSource, TreeNode rootNode)
        {
            try
            {
                // Stops early when the scan is stopped or cancelled, and for an empty path or a missing parent
                // node.
                if (scanStopRequested || cancelRequested || string.IsNullOrWhiteSpace(strSource) || rootNode == null)
                    return;

                // Only the top directory is listed here. EnumerateFiles yields names as it goes,
                // so the stop checks can end the walk part way through.
                foreach (string file1 in Directory.EnumerateFiles(strSource, StringTable.StringAt768(), SearchOption.TopDirectoryOnly))
                {
                    // A new matcher for each file. Its DatabasePath is given to ConnectDB and also
                    // picks this file's rows from containerTables.
                    DatabasePathMatcher matcher = new DatabasePathMatcher();
                    matcher.DatabasePath = file1;

                    if (scanStopRequested)
                    {
                        return;
                    }

                    string extension = Path.GetExtension(matcher.DatabasePath);

                    // The extension test is case-insensitive and needs an exact match.
                    if (!extension.Equals(StringTable.GetCachedString1097(), StringComparison.OrdinalIgnoreCase))
                        continue;

                    string shortFileNameNoExtension = Path.GetFileNameWithoutExtension(
                        matcher.DatabasePath);

                    // The file name without its extension becomes the node, with icon 22 for both
                    // images. After Invoke returns, lastAddedNode is this node.
                    sourceTreeView.Invoke(new AddNodeHandler(AddTreeNode), new Object[] { rootNode, shortFileNameNoExtension,
                        22, 22 });

                    TreeNode node2 = lastAddedNode;

                    // progressCount is reset to 1 for each file before ConnectDB runs.
                    progressCount = 1;
                    StreamWriter m = null;

                    // The StreamWriter goes in by ref as null. The file is opened before
                    // containerTables is filtered for it.
                    ConnectDB(matcher.DatabasePath, ref m, StringTable.aj(), false,
                        matcher.DatabasePath, -1, -1, false);

                    List<StoreDBContainersTable> fileContainers = this.containerTables
                        .Where(r => matcher.MatchesDatabasePath(r)).ToList();

                    // Account ids are de-duplicated, so each account gets one DisplayChildTreeView
                    // call however many containers it owns. Example: containers with accounts 1, 1
                    // and 2 give two calls.
                    List<int> accountIds = fileContainers.Select(s => ContainerHelpers.Instance.GetAccountId(s))
                        .Distinct().ToList();

                    foreach (int accountId in accountIds)
                    {
                        if (scanStopRequested)
                        {
                            break;
                        }

                        DisplayChildTreeView(node2, 0, accountId);
                    }
                }

                // Stops before the subfolder pass when the scan was stopped or cancelled during
                // the file pass.
                if (scanStopRequested || cancelRequested)
                    return;

                foreach (string nextHomeFolder in Directory.EnumerateDirectories(
                    strSource, StringTable.StringAt718(), SearchOption.TopDirectoryOnly))
                {
                    if (scanStopRequested)
                    {
                        break;
                    }

                    bool containsStoreFile = false;

                    try
                    {
                        // Searches the whole subtree and stops at the first store file. An error
                        // while listing is swallowed, and the subfolder then counts as empty
                        // unless a store file was already found.
                        foreach (string file1HomeFolder in Directory.EnumerateFiles(nextHomeFolder, StringTable.StringAt768(), SearchOption.AllDirectories))
                        {
                            if (scanStopRequested)
                            {
                                break;
                            }
                            
                            if (Path.GetExtension(file1HomeFolder).Equals(StringTable.GetCachedString1097(),
                                StringComparison.OrdinalIgnoreCase))
                            {
                                containsStoreFile = true;
                                break;
                            }
                        }
                    }
                    catch
                    {

                    }

                    if (!containsStoreFile)
                        continue;

                    // The last folder name labels the node, with icon 6 for both images.
                    string shortFileName = Path.GetFileName(nextHomeFolder) ??
                            nextHomeFolder;

                    sourceTreeView.Invoke(new AddNodeHandler(AddTreeNode), new Object[] { rootNode, shortFileName, 6,
                        6 });

                    TreeNode node2 = lastAddedNode;

                    // The recursion goes as deep as the folder tree. Each level searches its own
                    // subtree again for the existence test.
                    ScanDirectoryForStoreFiles(nextHomeFolder, node2);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Same walk as ScanDirectoryForStoreFiles, but it lists the file names themselves, with
        /// their extensions, and does not open them.
        /// </summary>
        private void ScanTreeFolders(string strSource, TreeNode rootNode)
        {
            try
            {
                string matchString = string.Empty;

                // GetFiles returns the full array before the loop starts, unlike the enumeration
                // in ScanDirectoryForStoreFiles.
                string[] messageFiles = Directory.GetFiles(strSource, StringTable.StringAt768(
                    ), SearchOption.TopDirectoryOnly);

                for (int i = 0; i < messageFiles.Length; i++)
                {
                    if (scanStopRequested)
                    {
                        break;
                    }

                    matchString = messageFiles[i];
                    // The test is whether the lower-cased full path ends with GetCachedString1097.
                    // The node text keeps the extension and the original case, and uses icons 19
                    // and 20.
                    if (matchString.ToLower().EndsWith(StringTable.GetCachedString1097()))
                    {
                        string newShortFileName = string.Empty;
                        int ifileLastSlash = matchString.ToString().LastIndexOf(
                            '\\');
                        // With no backslash in the path, the node label stays empty.
                        if (ifileLastSlash != -1)
                        {
                            newShortFileName = matchString.ToString().Substring(
                                ifileLastSlash + 1);
                        }
                        if (matchString.ToLower().EndsWith(StringTable.GetCachedString1097()))
                        {
                            sourceTreeView.Invoke(new AddNodeHandler(AddTreeNode), new Object[] { rootNode, newShortFileName
                                , 19, 20 });
                        }
                    }
                }
                matchString = string.Empty;
                string[] homeFolders = Directory.GetDirectories(strSource, StringTable.StringAt768(
                    ), SearchOption.TopDirectoryOnly);

                for (int i = 0; i < homeFolders.Length; i++)
                {
                    if (scanStopRequested)
                    {
                        break;
                    }

                    matchString = homeFolders[i];
                    string folderLabel = string.Empty;

                    int iDirIndex = matchString.ToString().LastIndexOf('\\');
                    if (iDirIndex != -1)
                    {
                        folderLabel = matchString.ToString().Substring(iDirIndex +
                            1);
                    }

                    // Lists every file in the whole subtree at once. A folder with no files, or
                    // with no matching file, gets no node. An exception here ends this level's
                    // loop through the outer catch, so the later sibling folders are not scanned.
                    string[] file1HomeFolder = Directory.GetFiles(matchString, StringTable.StringAt768(),
                        SearchOption.AllDirectories);

                    if (file1HomeFolder.Length == 0)
                        continue;

                    string matchString1 = string.Empty;

                    bool dirContMessages = false;

                    for (int j = 0; j < file1HomeFolder.Length; j++)
                    {
                        if (scanStopRequested)
                        {
                            break;
                        }

                        matchString1 = file1HomeFolder[j];
                        if (matchString1.ToLower().EndsWith(StringTable.GetCachedString1097()))
                        {
                            dirContMessages = true;
                            break;
                        }
                    }

                    if (dirContMessages)
                    {
                        sourceTreeView.Invoke(new AddNodeHandler(AddTreeNode), new Object[] { rootNode, folderLabel,
                            19, 20 });

                        TreeNode node2 = lastAddedNode;

                        // Recurses with the new node as the parent, so the tree follows the folder
                        // nesting.
                        ScanTreeFolders(matchString, node2);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Turns a forward-slash-separated path into a chain of nodes under rootNode. It reuses a
        /// child whose key equals the segment and adds one otherwise. Each segment's icon comes
        /// from the first text test it matches and defaults to 22. The method then recurses with
        /// the rest of the path under that segment's node.
        /// </summary>
        private void BuildPathNodes(string strSource, TreeNode rootNode)
        {
            try
            {
                string nextItem = string.Empty;
                bool loop = true;

                while (loop)
                {
                    int iIndex;
                    string sNextPart;
                    // Splits at the first forward slash only, so backslashes stay inside the
                    // segment.
                    iIndex = strSource.IndexOf('/', 0);
                    if (iIndex != -1)
                    {
                        loop = true;
                        sNextPart = strSource.Substring(0, iIndex);
                    }
                    else
                    {
                        loop = false;
                        sNextPart = strSource;
                    }
                    string name = sNextPart;
                    int icon = 22;

                    // The tests run in this order and the first match wins, each checking whether
                    // the lower-cased, trimmed segment contains a StringTable text. A segment
                    // matching none keeps icon 22.
                    if (name.ToLower().Trim().Contains(StringTable.StringAt812()) || name.ToLower(
                            ).Trim().Contains(StringTable.GetCachedString1099()) || name.ToLower().Trim().Contains(
                                StringTable.GetCachedString1100()) || name.ToLower().Trim().Contains(StringTable.StringAt779()))
                        icon = 3;
                    else if (name.ToLower().Trim().Contains(StringTable.StringAt780()))
                        icon = 2;
                    else if (name.ToLower().Trim().Contains(StringTable.StringAt775()))
                        icon = 4;
                    else if (name.ToLower().Trim().Contains(StringTable.StringAt777()))
                        icon = 5;
                    else if (name.ToLower().Trim().Contains(StringTable.StringAt571()))
                        icon = 8;
                    else if (name.ToLower().Trim().Contains(StringTable.StringAt778()))
                        icon = 17;
                    else if (name.ToLower().Trim().Contains(StringTable.StringAt784()))
                        icon = 13;
                    else if (name.ToLower().Trim().Contains(StringTable.StringAt782()))
                        icon = 18;

                    TreeNode node = null;

                    // The lookup is on the segment as given, untrimmed, because AddTreeNode uses
                    // that same text as the node key.
                    if (!rootNode.Nodes.ContainsKey(name))
                    {
                        sourceTreeView.Invoke(new AddNodeHandler(AddTreeNode), new Object[] { rootNode, name, icon, icon });
                        node = lastAddedNode;
                    }
                    else
                        node = rootNode.Nodes[name];

                    if (loop)
                    {
                        // Example: A/B/C adds or finds A, recurses with B/C under A, then with C
                        // under B. With a trailing slash, as in A/, the rest is empty and the walk
                        // ends after A.
                        nextItem = strSource.Remove(0, iIndex + 1);
                        if (nextItem.Length > 0)
                        {
                            BuildPathNodes(nextItem, node);
                            // This return ends the level after the recursive call, so the while
                            // loop never runs a second time in one call.
                            return;
                        }
                        else
                            loop = false;
                    }
                }
            }
            catch
            {
            }
        }
        #endregion
    }
}
