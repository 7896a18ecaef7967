/*
 * Builds one output file from a series of message files, maps names between preset naming schemes,
 * decodes bytes as UTF-8 and reconnects an Exchange client with a fresh OAuth token. ExportToFile
 * takes its items from the sourcePaths list or, when that is empty, from the subfolders of a base
 * path. It wraps each item in boundary strings, rewrites one tagged header value from text near
 * the item's end, and copies files that the item references. It appends each wrapped item's start
 * offset and size to the shared itemOffsets and itemSizes lists, and checks cancelRequested before
 * each item. PresetFolderName reads PresetIndex and may rewrite the name it is given, while
 * ConnectWithOAuth replaces the shared Client, oauthCredential and mailboxInfo fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Identity.Client;
using Aspose.Email.Clients.Exchange.WebService;
using AsposeClient = Aspose.Email.Clients;
using App.Strings;

namespace WelneLix
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Creates or truncates sDestFile and chooses one source below: the sourcePaths list when
        /// it has entries, otherwise the subfolders of sBasePath, and only when the base-path test
        /// lets the export go ahead. Entries appended to itemOffsets and itemSizes during this call
        /// follow the order in which wrapped items are written. Files copied through unchanged add
        /// no entry. A failure inside one item sets the result to false, and the loop moves on to
        /// the next item.
        /// </summary>
        bool ExportToFile(string sDestFile, string sBasePath)
        {
            // Starts true and is only ever set to false, so a single caught failure at any level
            // makes the whole call return false.
            bool bExported = true;

            try
            {
                // Read only by the folder branch, which lists subfolders of this path.
                String sPath = sBasePath;

                // Running byte offset in the output. Each write below adds its length, so the
                // value read just before an item's header is where that item starts.
                long nCurrentPosition = 0;
                // The output is created before the source path is checked, so an empty output file
                // exists even when nothing gets written. FileShare.None keeps other opens out
                // until the stream is closed.
                FileStream fOut = new FileStream(sDestFile, FileMode.Create, FileAccess.Write, FileShare.None);
                // Sources are read and written as Latin-1, one char per byte, so every byte of a
                // message is written back unchanged and the offsets below count bytes.
                StreamWriter tw = new StreamWriter(fOut, System.Text.Encoding.GetEncoding(28591));

                // Goes false when the attributes of sBasePath cannot be read, for example when the
                // path does not exist; then only the sourcePaths list can supply items.
                bool bValidPathSourceAndDestFile = true;
                // Set true only by the attribute test below. Together with the validity flag, it
                // decides whether the export writes anything.
                bool bSourceIsFile = false;
                // Zero means no flags, and it stays zero when GetAttributes throws.
                FileAttributes attr = 0;

                try
                {
                    // GetAttributes throws for a missing or malformed path, and the catch turns
                    // that into an invalid base path instead of failing the call.
                    attr = System.IO.File.GetAttributes(sBasePath);
                }
                catch
                {
                    bValidPathSourceAndDestFile = false;
                }

                try
                {
                    if (bValidPathSourceAndDestFile)
                    {
                        // A flags enum prints as a comma-separated list of names, so the text test
                        // can match a flag that is combined with others. The equality test matches
                        // only when Directory is the sole flag set.
                        if (attr.ToString().IndexOf(StringTable.StringAt761()) != -1 || attr == FileAttributes.Directory)
                        {
                            bSourceIsFile = true;
                        }
                    }
                }
                catch
                {
                }

                try
                {
                    // A readable base path that fails the attribute test writes nothing, so the
                    // caller gets an empty output file and a true result.
                    if (bValidPathSourceAndDestFile && !bSourceIsFile)
                    {
                    }
                    else if (sourcePaths.Count > 0)
                    {
                        // Items are written in list order, and the status shows the 1-based
                        // position i+1.
                        for (int i = 0; i < sourcePaths.Count; i++)
                        {
                            try
                            {
                                // The cancel flag is read once per item, so an item already being
                                // written is finished first. Cancelling leaves bExported
                                // unchanged, so a cancelled run with no failures returns true.
                                if (cancelRequested)
                                {
                                    break;
                                }

                                // .................... Update Status of our process ...................
                                string sMessageID = StringTable.StringAt762() + (i+1);

                                // Passes the prefix from StringAt762 followed by the item number
                                // to the status display.
                                SetStatusText("" + sMessageID, true);

                                // No existence check is made here; a missing file makes OpenRead
                                // throw, and the outer per-item catch records the failure.
                                string sFile = sourcePaths[i];

                                // The extension is taken from the last '.' of the file name; a
                                // name without a dot has none and is written as a message.
                                if (sFile.LastIndexOf(@"\") != -1 && sFile.LastIndexOf('.') > sFile.LastIndexOf('\\'))
                                {
                                    // The condition above guarantees this dot lies after the last
                                    // backslash, so it belongs to the file name.
                                    int nPos = sFile.LastIndexOf('.');

                                    string sExt = sFile;
                                    // Removing everything before the dot keeps the dot and what
                                    // follows, so "C:\in\x.y.abc" gives ".abc".
                                    sExt = sExt.Remove(0, nPos);

                                    // A source with this extension is already in the output's
                                    // form: its bytes are appended after what was written before,
                                    // and the position moves past them.
                                    if (sExt == StringTable.StringAt763() && System.IO.File.Exists(sFile))
                                    {
                                        // StreamWriter buffers text, so the boundaries and content
                                        // of earlier items may still be in memory. Without this
                                        // flush, the raw bytes copied into fOut would land ahead
                                        // of that buffered text and break the order and the
                                        // recorded offsets.
                                        tw.Flush();

                                        using (FileStream fMbox = File.OpenRead(sFile))
                                        {
                                            // Copies from position 0, where OpenRead leaves the
                                            // stream, to the end of the file.
                                            fMbox.CopyTo(fOut);
                                            // Advances the offset so later items are placed
                                            // correctly, even though this file gets no entry in
                                            // itemOffsets or itemSizes.
                                            nCurrentPosition += fMbox.Length;
                                        }

                                        // Skips the wrapping path, so no boundary strings surround
                                        // copied-through data.
                                        continue;
                                    }
                                }

                                // Both using blocks close the source file even when reading or
                                // rewriting throws.
                                using (FileStream fs = File.OpenRead(sFile))
                                using (BinaryReader binRead = new BinaryReader(fs, System.Text.Encoding.GetEncoding(28591)))
                                {
                                    // Catches faults in the read, the rewrite or the write of this
                                    // item only, so the next item is still tried.
                                    try
                                    {
                                        // .................... Write into file stream ...................
                                        long nSize = fs.Length;
                                        // The buffer is 1000 chars longer than the file so the
                                        // backward scans can read i2 + 1 without leaving the
                                        // array; read as Latin-1, the file fills exactly its
                                        // first nSize chars.
                                        char[] arrContent = new char[nSize + 1000];
                                        // Reads the whole file into the start of the buffer.
                                        // Latin-1 turns each byte into one char, so chars 0 to
                                        // nSize-1 mirror the file.
                                        binRead.Read(arrContent, 0, (int)nSize);

                                        // The string includes the 1000 trailing '\0' padding
                                        // chars, so its length is nSize + 1000. Every search below
                                        // sees them, and the Remove after the tag rewrite takes
                                        // them off again.
                                        string sContent = new string(arrContent);

                                        // Holds the value found near the end of the item. A '\0'
                                        // in the first slot means no value was found, which the
                                        // test after the scans relies on.
                                        char[] arrProp = new char[1000];
                                        arrProp[0] = '\0';

                                        // Files of 10 bytes or fewer skip the rewrite and are
                                        // written as read.
                                        if (nSize > 10)
                                        {
                                            // The rewrite runs only when the tag string from
                                            // StringAt764 occurs somewhere in the item.
                                            if (sContent.IndexOf(StringTable.StringAt764(), 0) != -1)
                                            {
                                                int nValStart = 0;
                                                int nValStartLen = 0;
                                                bool bValStart = false;
                                                bool bValStartLen = false;

                                                // Scans backward for the last "--" pair. Starting at
                                                // nSize-3 leaves the final two bytes out as a pair
                                                // start, so for content ending in "--\r\n" the pair
                                                // is found at nSize-4.
                                                for (int i2 = ((int)nSize - 3); i2 >= 0; i2--)
                                                {
                                                    if (arrContent[i2] == '-' && arrContent[i2 + 1] == '-')
                                                    {
                                                        nValStart = i2;
                                                        bValStart = true;
                                                        break;
                                                    }
                                                }

                                                // Only when a "--" was found is the line break
                                                // before it looked for.
                                                if (bValStart)
                                                {
                                                    // The scan starts on the '-' itself, so the first CR
                                                    // LF it meets is the line break that precedes the
                                                    // "--" line.
                                                    for (int i2 = nValStart; i2 >= 0; i2--)
                                                    {
                                                        if (arrContent[i2] == 0xD && arrContent[i2 + 1] == 0xA)
                                                        {
                                                            nValStartLen = i2;
                                                            bValStartLen = true;
                                                            break;
                                                        }
                                                    }
                                                }

                                                // The value length is nValStart - nValStartLen - 4,
                                                // skipping the CR, the LF and the two chars after
                                                // them, and it must be 1 to 999 so the copy plus a
                                                // terminator fits in 1000 chars. For example, a CR
                                                // LF at 200 and "--" at 240 give length 36, which
                                                // copies chars 204 to 239.
                                                if (bValStart && bValStartLen && ((nValStart - nValStartLen - 4) < 1000) && (nValStart - nValStartLen - 4 > 0))
                                                {
                                                    Array.Copy(arrContent, (int)nValStartLen + 4, arrProp, 0, nValStart - nValStartLen - 4);
                                                    // The terminator is written and then dropped by the
                                                    // Resize to exactly the value length, so the string
                                                    // built from arrProp later carries no trailing '\0'.
                                                    arrProp[nValStart - nValStartLen - 4] = '\0';

                                                    // When the length test fails, arrProp keeps its 1000
                                                    // chars with '\0' first, and the next check skips
                                                    // the rewrite.
                                                    Array.Resize(ref arrProp, nValStart - nValStartLen - 4);
                                                }

                                                // A non-'\0' first char means a value was copied.
                                                if (arrProp[0] != 0)
                                                {
                                                    // Rebuilt from the unchanged buffer, so it is the
                                                    // same text, padding included.
                                                    sContent = new string(arrContent);

                                                    // This search ignores case. Because the test below
                                                    // needs a position above 0, a tag at the very start
                                                    // of the item is left unchanged.
                                                    int nTagPosition = sContent.IndexOf(StringTable.StringAt764(), 0, StringComparison.OrdinalIgnoreCase);

                                                    if (nTagPosition > 0)
                                                    {
                                                        // The fixed step of 9 moves past the start of the
                                                        // match; the text from here to the next '\r' is the
                                                        // old value that gets removed.
                                                        nTagPosition += 9;

                                                        // Without a '\r' after the tag, the item is written
                                                        // unchanged.
                                                        int nTagEndPos = sContent.IndexOf('\r', nTagPosition);

                                                        if (nTagEndPos != -1)
                                                        {
                                                            // The new header is StringAt765 followed by the
                                                            // value. The value is wrapped in quotes only when it
                                                            // does not already begin with '"', in which case
                                                            // nothing is added at the end either.
                                                            string sNewTag = StringTable.StringAt765();

                                                            bool bAppendQuot = false;

                                                            if (arrProp[0] != '"')
                                                            {
                                                                bAppendQuot = true;

                                                                sNewTag += '"'; // add quotation as first character
                                                            }

                                                            sNewTag += new string(arrProp);

                                                            if (bAppendQuot)
                                                            {
                                                                sNewTag += StringTable.StringAt663(); // add quotation as last character
                                                            }

                                                            // The old value is cut first. Replace then swaps
                                                            // every case-sensitive occurrence of the tag string,
                                                            // not only the one whose value was cut.
                                                            sContent = sContent.Remove(nTagPosition, nTagEndPos - nTagPosition);
                                                            sContent = sContent.Replace(StringTable.StringAt764(), sNewTag);
                                                            // Drops the 1000 padding chars, which sit at the end
                                                            // of the string untouched by the edits above.
                                                            sContent = sContent.Remove(sContent.Length - 1000, 1000);

                                                            // From here the buffer holds exactly the rewritten
                                                            // content with no padding.
                                                            arrContent = sContent.ToCharArray();

                                                            // nSize now follows the rewritten length. For
                                                            // example, a 5000-char item that loses a 30-char
                                                            // value and whose one tag grows by 32 chars becomes
                                                            // 5002 chars, and that is the size recorded and
                                                            // written below.
                                                            nSize = sContent.Length;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // The offset is cast to int, so offsets past int.MaxValue
                                        // wrap; it counts chars, which are bytes in the Latin-1
                                        // stream.
                                        itemOffsets.Add((int)nCurrentPosition);
                                        // The size is stored as int and uses nSize after any
                                        // rewrite, plus a fixed 47.
                                        itemSizes.Add((int)(nSize + 43 + 2 + 2));

                                        // Each item is written as header, footer, content, footer,
                                        // so the footer string appears both before and after the
                                        // content.
                                        String sBoundaryHeader = StringTable.StringAt766();
                                        String sBoundaryFooter = StringTable.StringAt767();

                                        tw.Write(sBoundaryHeader);
                                        // Lengths count chars, which equal bytes in the Latin-1
                                        // stream, so the offset stays in step with the file.
                                        nCurrentPosition += sBoundaryHeader.Length;

                                        tw.Write(sBoundaryFooter);
                                        nCurrentPosition += sBoundaryFooter.Length;

                                        // Where no tag rewrite happened, arrContent still holds
                                        // the 1000 trailing padding chars, so only its first nSize
                                        // chars are written.
                                        tw.Write(arrContent, 0, (int)nSize);
                                        nCurrentPosition += nSize;

                                        tw.Write(sBoundaryFooter);
                                        nCurrentPosition += sBoundaryFooter.Length;

                                        // Clear the memory
                                        arrContent = null;
                                    }
                                    catch (System.Exception)
                                    {
                                        // Marks the export as failed and carries on with the next
                                        // item.
                                        bExported = false;
                                    }
                                }
                            }
                            catch
                            {
                                // Covers failures outside the inner try, such as OpenRead on a
                                // missing or locked file.
                                bExported = false;
                            }
                        }
                    }
                    else
                    {
                        // Counts only folders whose file exists, so the numbers in the status skip
                        // folders that are passed over.
                        int nNoOfMessages = 0;

                        // Only direct subfolders of sPath that match the pattern from StringAt768
                        // are used. GetDirectories does not guarantee any sorting, so output order
                        // follows whatever order it returns.
                        string[] sFolders = Directory.GetDirectories(sPath, StringTable.StringAt768(), SearchOption.TopDirectoryOnly);

                        for (int i = 0; i < sFolders.Length; i++)
                        {
                            // As in the list branch, cancelling stops before the next folder and
                            // leaves the result unchanged.
                            if (cancelRequested)
                            {
                                break;
                            }

                            // Each folder is expected to hold one file, whose path is the folder
                            // path followed by StringAt769.
                            string sFile = sFolders[i] + StringTable.StringAt769();

                            // The last segment of the folder path; the attachment step below uses
                            // it to find this folder's files under INTERNAL_LIST.
                            string sGUIDName = sFolders[i];

                            if (sGUIDName.LastIndexOf('\\') != -1)
                            {
                                int nBSPos = sGUIDName.LastIndexOf('\\');
                                sGUIDName = sGUIDName.Substring(nBSPos + 1);
                            }

                            // Folders without the file are skipped and do not count as failures.
                            if (System.IO.File.Exists(sFile))
                            {
                                try
                                {
                                    nNoOfMessages++;

                                    // .................... Update Status of our process ...................
                                    string sMessageID = StringTable.StringAt762() + nNoOfMessages;

                                    // Shows the prefix from StringAt762 with the running count of
                                    // folders processed.
                                    SetStatusText("" + sMessageID, true);

                                    string sDBFile = sFile;

                                    if (sDBFile.LastIndexOf('\\') != -1)
                                    {
                                        // Unlike the list branch, the dot is taken from the whole
                                        // path without checking that it follows the last
                                        // backslash.
                                        int nPos = sDBFile.LastIndexOf('.');

                                        string sExt = sDBFile;
                                        sExt = sExt.Remove(0, nPos);

                                        if (sExt == StringTable.StringAt763() && System.IO.File.Exists(sDBFile))
                                        {
                                            // Flushed for the same reason as in the list branch,
                                            // so buffered text reaches fOut before the raw copy.
                                            tw.Flush();

                                            using (FileStream fMbox = File.OpenRead(sDBFile))
                                            {
                                                fMbox.CopyTo(fOut);
                                                // Copied-through files advance the offset but get no
                                                // list entry and no boundaries.
                                                nCurrentPosition += fMbox.Length;
                                            }

                                            continue;
                                        }
                                    }

                                    // .................... Write into file stream ...................
                                    using (FileStream fs = File.OpenRead(sDBFile))
                                    using (BinaryReader binRead = new BinaryReader(fs, System.Text.Encoding.GetEncoding(28591)))
                                    {
                                        try
                                        {
                                            // The read, the backward scans and the tag rewrite
                                            // below work exactly as in the list branch.
                                            long nSize = fs.Length;
                                            // The 1000 extra chars give the backward scans room at
                                            // i2 + 1 and are dropped again by a rewrite.
                                            char[] arrContent = new char[nSize + 1000];
                                            binRead.Read(arrContent, 0, (int)nSize);

                                            string sContent = new string(arrContent);

                                            char[] arrProp = new char[1000];
                                            arrProp[0] = '\0';

                                            if (nSize > 10)
                                            {
                                                if (sContent.IndexOf(StringTable.StringAt764(), 0) != -1)
                                                {
                                                    int nValStart = 0;
                                                    int nValStartLen = 0;
                                                    bool bValStart = false;
                                                    bool bValStartLen = false;

                                                    for (int i2 = ((int)nSize - 3); i2 >= 0; i2--)
                                                    {
                                                        if (arrContent[i2] == '-' && arrContent[i2 + 1] == '-')
                                                        {
                                                            nValStart = i2;
                                                            bValStart = true;
                                                            break;
                                                        }
                                                    }

                                                    if (bValStart)
                                                    {
                                                        for (int i2 = nValStart; i2 >= 0; i2--)
                                                        {
                                                            if (arrContent[i2] == 0xD && arrContent[i2 + 1] == 0xA)
                                                            {
                                                                nValStartLen = i2;
                                                                bValStartLen = true;
                                                                break;
                                                            }
                                                        }
                                                    }

                                                    // Needs a value length of 1 to 999, measured from
                                                    // four chars past the CR LF up to the last "--".
                                                    if (bValStart && bValStartLen && ((nValStart - nValStartLen - 4) < 1000) && (nValStart - nValStartLen - 4 > 0))
                                                    {
                                                        Array.Copy(arrContent, (int)nValStartLen + 4, arrProp, 0, nValStart - nValStartLen - 4);
                                                        arrProp[nValStart - nValStartLen - 4] = '\0';

                                                        Array.Resize(ref arrProp, nValStart - nValStartLen - 4);
                                                    }

                                                    if (arrProp[0] != 0)
                                                    {
                                                        sContent = new string(arrContent);

                                                        int nTagPosition = sContent.IndexOf(StringTable.StringAt764(), 0, StringComparison.OrdinalIgnoreCase);

                                                        if (nTagPosition > 0)
                                                        {
                                                            // Steps past the match by the same fixed 9 as the
                                                            // list branch before cutting the old value.
                                                            nTagPosition += 9;

                                                            int nTagEndPos = sContent.IndexOf('\r', nTagPosition);

                                                            if (nTagEndPos != -1)
                                                            {
                                                                string sNewTag = StringTable.StringAt765();

                                                                bool bAppendQuot = false;

                                                                if (arrProp[0] != '"')
                                                                {
                                                                    bAppendQuot = true;

                                                                    sNewTag += '"'; // add quotation as first character
                                                                }

                                                                sNewTag += new string(arrProp);

                                                                if (bAppendQuot)
                                                                {
                                                                    sNewTag += StringTable.StringAt663(); // add quotation as last character
                                                                }

                                                                sContent = sContent.Remove(nTagPosition, nTagEndPos - nTagPosition);
                                                                // Replaces every case-sensitive occurrence of the
                                                                // tag string with the newly built header.
                                                                sContent = sContent.Replace(StringTable.StringAt764(), sNewTag);
                                                                // Removes the 1000 padding chars so nSize below is
                                                                // the exact rewritten length.
                                                                sContent = sContent.Remove(sContent.Length - 1000, 1000);

                                                                arrContent = sContent.ToCharArray();

                                                                nSize = sContent.Length;
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // The attachment step has its own empty catch, so a
                                            // failed copy neither stops the item nor changes the
                                            // result.
                                            try
                                            {
                                                if (nSize > 10)
                                                {
                                                    // Runs only when the marker from StringAt770 occurs
                                                    // in the content.
                                                    if (sContent.IndexOf(StringTable.StringAt770(), 0) != -1)
                                                    {
                                                        // Stays 0 throughout. Each marker found is removed
                                                        // from sContent, so the next search from the start
                                                        // finds the following one, and the loop ends when no
                                                        // marker or no end string remains.
                                                        int nCheckPos = 0;

                                                        while (true)
                                                        {
                                                            int nPos = sContent.IndexOf(StringTable.StringAt771(), nCheckPos);

                                                            if (nPos == -1)
                                                            {
                                                                break;
                                                            }

                                                            // Cuts a fixed 34 chars starting at the marker,
                                                            // after which nPos points at the file name.
                                                            sContent = sContent.Remove(nPos, 34);

                                                            // The name ends at the next occurrence of
                                                            // StringAt767, the same string used as the boundary
                                                            // footer.
                                                            int nEndPos = sContent.IndexOf(StringTable.StringAt767(), nPos);

                                                            if (nEndPos == -1)
                                                            {
                                                                break;
                                                            }

                                                            // For example, if the text at nPos reads "a.txt"
                                                            // followed by that end string, sFileName is "a.txt".
                                                            string sFileName = sContent.Substring(nPos, nEndPos - nPos);

                                                            // Cutting the name leaves nPos on the end string,
                                                            // ready for the next search.
                                                            sContent = sContent.Remove(nPos, sFileName.Length);

                                                            // Each folder's referenced files are looked up under
                                                            // INTERNAL_LIST in the base path, inside a name
                                                            // formed from this folder's last path segment and
                                                            // StringAt772.
                                                            string sAttFile = sBasePath + "\\INTERNAL_LIST\\" + sGUIDName + StringTable.StringAt772() + sFileName;

                                                            // Copies only when the source exists and
                                                            // IsPathInsideFolder accepts it for the
                                                            // INTERNAL_LIST folder.
                                                            if (System.IO.File.Exists(sAttFile) && IsPathInsideFolder(sBasePath + "\\INTERNAL_LIST\\", sAttFile))
                                                            {
                                                                // Takes the directory of sDestFile up to and
                                                                // including its last backslash. Without a backslash,
                                                                // nPos2 is -1 and the prefix is empty.
                                                                int nPos2 = sDestFile.LastIndexOf('\\');
                                                                string sAttFileDestDir = sDestFile.Substring(0, nPos2 + 1);

                                                                // Referenced files go into a folder named by
                                                                // StringAt774, next to the output file.
                                                                sAttFileDestDir = sAttFileDestDir + StringTable.StringAt774();

                                                                string sAttFileDest = sAttFileDestDir + sFileName;

                                                                // The destination is checked the same way before
                                                                // anything is created or copied.
                                                                if (IsPathInsideFolder(sAttFileDestDir, sAttFileDest))
                                                                {
                                                                    // The folder is created on the first copy only.
                                                                    if (!System.IO.Directory.Exists(sAttFileDestDir))
                                                                        System.IO.Directory.CreateDirectory(sAttFileDestDir);

                                                                    // Overwriting means a later file with the same name
                                                                    // replaces an earlier one in the destination folder.
                                                                    System.IO.File.Copy(sAttFile, sAttFileDest, true);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }

                                            // Records the item's start before its header, as in
                                            // the list branch.
                                            itemOffsets.Add((int)nCurrentPosition);
                                            // Uses nSize after any rewrite, plus the same fixed
                                            // 47.
                                            itemSizes.Add((int)(nSize + 43 + 2 + 2));

                                            String sBoundaryHeader = StringTable.StringAt766();
                                            String sBoundaryFooter = StringTable.StringAt767();

                                            // Written in the same order as the list branch:
                                            // header, footer, content, footer.
                                            tw.Write(sBoundaryHeader);
                                            nCurrentPosition += sBoundaryHeader.Length;

                                            tw.Write(sBoundaryFooter);
                                            nCurrentPosition += sBoundaryFooter.Length;

                                            // Writes only the first nSize chars, so padding left
                                            // over when no rewrite happened is not written.
                                            tw.Write(arrContent, 0, (int)nSize);
                                            nCurrentPosition += nSize;

                                            tw.Write(sBoundaryFooter);
                                            nCurrentPosition += sBoundaryFooter.Length;

                                            // Clear the memory
                                            arrContent = null;
                                        }
                                        catch (System.Exception)
                                        {
                                            // A failure reading or writing this folder's item
                                            // marks the export failed, and the loop continues.
                                            bExported = false;
                                        }
                                    }
                                }
                                catch
                                {
                                    // Covers errors before the streams open, such as an extension
                                    // lookup or OpenRead that throws.
                                    bExported = false;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // Catches failures of a whole branch, such as GetDirectories on a base path
                    // that could not be read when sourcePaths is empty.
                    bExported = false;
                }

                // Closing the writer flushes its remaining buffered text into fOut and closes fOut
                // too; closing fOut first would lose that text. The later Close on the already
                // closed FileStream does nothing.
                tw.Close();
                fOut.Close();
            }
            catch
            {
                // Reached when the output file cannot be created or opened, so nothing is
                // exported.
                bExported = false;
            }

            // False when the output could not be written or an item failed; the items that
            // could be written stay in the output.
            return bExported;
        }
        /// <summary>
        /// Translates between preset-specific names and a set of common names for PresetIndex 1 to
        /// 8. The first chain replaces the whole of sDBFile with a common name when it ends with
        /// one of that preset's nine strings. The second chain maps the lowercased result back to
        /// the preset's string, and the method returns it. Because sDBFile is passed by ref, the
        /// caller sees the replacement.
        /// </summary>
        string PresetFolderName(ref string sDBFile)
        {
            // Stays empty when PresetIndex is outside 1 to 8 or when the second chain finds no
            // match.
            string sExt = String.Empty;

            // Each preset block has the same shape and differs only in which strings it tests and
            // returns; the first matching suffix wins, so order decides ties.
            if (PresetIndex == 1)
            {
                // This chain compares case-sensitively against the unchanged name. A name that
                // matches none of the entries is left as it is.
                if (sDBFile.EndsWith(StringTable.StringAt616()))
                    sDBFile = StringTable.StringAt775();
                else if (sDBFile.EndsWith(StringTable.StringAt617()))
                    sDBFile = StringTable.StringAt571();
                else if (sDBFile.EndsWith(StringTable.StringAt618()))
                    sDBFile = StringTable.StringAt776();
                else if (sDBFile.EndsWith(StringTable.StringAt619()))
                    sDBFile = StringTable.StringAt777();
                else if (sDBFile.EndsWith(StringTable.StringAt620()))
                    sDBFile = StringTable.StringAt778();
                else if (sDBFile.EndsWith(StringTable.StringAt622()))
                    sDBFile = StringTable.StringAt779();
                else if (sDBFile.EndsWith(StringTable.StringAt621()))
                    sDBFile = StringTable.StringAt780();
                else if (sDBFile.EndsWith(StringTable.StringAt781()))
                    sDBFile = StringTable.StringAt782();
                else if (sDBFile.EndsWith(StringTable.StringAt783()))
                    sDBFile = StringTable.StringAt784();

                // This chain lowercases sDBFile but not the compared strings, so a round trip back
                // to the preset string happens only where the common name's lowercase form still
                // ends with itself. The fifth entry also accepts StringAt785.
                if (sDBFile.ToLower().EndsWith(StringTable.StringAt775()))
                    sExt = StringTable.StringAt616();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt571()))
                    sExt = StringTable.StringAt617();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt776()))
                    sExt = StringTable.StringAt618();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt777()))
                    sExt = StringTable.StringAt619();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt778()) || sDBFile.ToLower().EndsWith(StringTable.StringAt785()))
                    sExt = StringTable.StringAt620();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt779()))
                    sExt = StringTable.StringAt622();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt780()))
                    sExt = StringTable.StringAt621();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt782()))
                    sExt = StringTable.StringAt781();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt784()))
                    sExt = StringTable.StringAt783();
            }
            else if (PresetIndex == 2)
            {
                // Same first-chain mapping as preset 1, using preset 2's strings.
                if (sDBFile.EndsWith(StringTable.StringAt623()))
                    sDBFile = StringTable.StringAt775();
                else if (sDBFile.EndsWith(StringTable.StringAt624()))
                    sDBFile = StringTable.StringAt571();
                else if (sDBFile.EndsWith(StringTable.StringAt625()))
                    sDBFile = StringTable.StringAt776();
                else if (sDBFile.EndsWith(StringTable.StringAt626()))
                    sDBFile = StringTable.StringAt777();
                else if (sDBFile.EndsWith(StringTable.StringAt786()))
                    sDBFile = StringTable.StringAt778();
                else if (sDBFile.EndsWith(StringTable.StringAt628()))
                    sDBFile = StringTable.StringAt779();
                else if (sDBFile.EndsWith(StringTable.StringAt627()))
                    sDBFile = StringTable.StringAt780();
                else if (sDBFile.EndsWith(StringTable.StringAt787()))
                    sDBFile = StringTable.StringAt782();
                else if (sDBFile.EndsWith(StringTable.StringAt788()))
                    sDBFile = StringTable.StringAt784();

                // Maps the common name back to preset 2's strings, with StringAt785 again accepted
                // for the fifth entry.
                if (sDBFile.ToLower().EndsWith(StringTable.StringAt775()))
                    sExt = StringTable.StringAt623();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt571()))
                    sExt = StringTable.StringAt624();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt776()))
                    sExt = StringTable.StringAt625();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt777()))
                    sExt = StringTable.StringAt626();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt778()) || sDBFile.ToLower().EndsWith(StringTable.StringAt785()))
                    sExt = StringTable.StringAt786();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt779()))
                    sExt = StringTable.StringAt628();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt780()))
                    sExt = StringTable.StringAt627();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt782()))
                    sExt = StringTable.StringAt787();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt784()))
                    sExt = StringTable.StringAt788();
            }
            else if (PresetIndex == 3)
            {
                // Preset 3 mapping into the common names; StringAt633 also appears in presets 5
                // and 6.
                if (sDBFile.EndsWith(StringTable.StringAt789()))
                    sDBFile = StringTable.StringAt775();
                else if (sDBFile.EndsWith(StringTable.StringAt630()))
                    sDBFile = StringTable.StringAt571();
                else if (sDBFile.EndsWith(StringTable.StringAt631()))
                    sDBFile = StringTable.StringAt776();
                else if (sDBFile.EndsWith(StringTable.StringAt632()))
                    sDBFile = StringTable.StringAt777();
                else if (sDBFile.EndsWith(StringTable.StringAt790()))
                    sDBFile = StringTable.StringAt778();
                else if (sDBFile.EndsWith(StringTable.StringAt634()))
                    sDBFile = StringTable.StringAt779();
                else if (sDBFile.EndsWith(StringTable.StringAt633()))
                    sDBFile = StringTable.StringAt780();
                else if (sDBFile.EndsWith(StringTable.StringAt791()))
                    sDBFile = StringTable.StringAt782();
                else if (sDBFile.EndsWith(StringTable.StringAt792()))
                    sDBFile = StringTable.StringAt784();

                // Reverse mapping for preset 3.
                if (sDBFile.ToLower().EndsWith(StringTable.StringAt775()))
                    sExt = StringTable.StringAt789();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt571()))
                    sExt = StringTable.StringAt630();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt776()))
                    sExt = StringTable.StringAt631();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt777()))
                    sExt = StringTable.StringAt632();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt778()) || sDBFile.ToLower().EndsWith(StringTable.StringAt785()))
                    sExt = StringTable.StringAt790();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt779()))
                    sExt = StringTable.StringAt634();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt780()))
                    sExt = StringTable.StringAt633();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt782()))
                    sExt = StringTable.StringAt791();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt784()))
                    sExt = StringTable.StringAt792();
            }
            else if (PresetIndex == 4)
            {
                // Preset 4 mapping; StringAt639 also serves preset 7.
                if (sDBFile.EndsWith(StringTable.StringAt635()))
                    sDBFile = StringTable.StringAt775();
                else if (sDBFile.EndsWith(StringTable.StringAt636()))
                    sDBFile = StringTable.StringAt571();
                else if (sDBFile.EndsWith(StringTable.StringAt637()))
                    sDBFile = StringTable.StringAt776();
                else if (sDBFile.EndsWith(StringTable.StringAt638()))
                    sDBFile = StringTable.StringAt777();
                else if (sDBFile.EndsWith(StringTable.StringAt793()))
                    sDBFile = StringTable.StringAt778();
                else if (sDBFile.EndsWith(StringTable.StringAt640()))
                    sDBFile = StringTable.StringAt779();
                else if (sDBFile.EndsWith(StringTable.StringAt639()))
                    sDBFile = StringTable.StringAt780();
                else if (sDBFile.EndsWith(StringTable.StringAt794()))
                    sDBFile = StringTable.StringAt782();
                else if (sDBFile.EndsWith(StringTable.StringAt795()))
                    sDBFile = StringTable.StringAt784();

                // Reverse mapping for preset 4.
                if (sDBFile.ToLower().EndsWith(StringTable.StringAt775()))
                    sExt = StringTable.StringAt635();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt571()))
                    sExt = StringTable.StringAt636();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt776()))
                    sExt = StringTable.StringAt637();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt777()))
                    sExt = StringTable.StringAt638();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt778()) || sDBFile.ToLower().EndsWith(StringTable.StringAt785()))
                    sExt = StringTable.StringAt793();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt779()))
                    sExt = StringTable.StringAt640();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt780()))
                    sExt = StringTable.StringAt639();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt782()))
                    sExt = StringTable.StringAt794();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt784()))
                    sExt = StringTable.StringAt795();
            }
            else if (PresetIndex == 5)
            {
                // Preset 5 mapping; it shares StringAt633 and StringAt645 with other presets.
                if (sDBFile.EndsWith(StringTable.StringAt641()))
                    sDBFile = StringTable.StringAt775();
                else if (sDBFile.EndsWith(StringTable.StringAt642()))
                    sDBFile = StringTable.StringAt571();
                else if (sDBFile.EndsWith(StringTable.StringAt643()))
                    sDBFile = StringTable.StringAt776();
                else if (sDBFile.EndsWith(StringTable.StringAt644()))
                    sDBFile = StringTable.StringAt777();
                else if (sDBFile.EndsWith(StringTable.StringAt796()))
                    sDBFile = StringTable.StringAt778();
                else if (sDBFile.EndsWith(StringTable.StringAt645()))
                    sDBFile = StringTable.StringAt779();
                else if (sDBFile.EndsWith(StringTable.StringAt633()))
                    sDBFile = StringTable.StringAt780();
                else if (sDBFile.EndsWith(StringTable.StringAt797()))
                    sDBFile = StringTable.StringAt782();
                else if (sDBFile.EndsWith(StringTable.StringAt798()))
                    sDBFile = StringTable.StringAt784();

                // Reverse mapping for preset 5.
                if (sDBFile.ToLower().EndsWith(StringTable.StringAt775()))
                    sExt = StringTable.StringAt641();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt571()))
                    sExt = StringTable.StringAt642();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt776()))
                    sExt = StringTable.StringAt643();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt777()))
                    sExt = StringTable.StringAt644();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt778()) || sDBFile.ToLower().EndsWith(StringTable.StringAt785()))
                    sExt = StringTable.StringAt796();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt779()))
                    sExt = StringTable.StringAt645();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt780()))
                    sExt = StringTable.StringAt633();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt782()))
                    sExt = StringTable.StringAt797();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt784()))
                    sExt = StringTable.StringAt798();
            }
            else if (PresetIndex == 6)
            {
                // Preset 6 mapping, sharing StringAt645 and StringAt633 with preset 5.
                if (sDBFile.EndsWith(StringTable.StringAt646()))
                    sDBFile = StringTable.StringAt775();
                else if (sDBFile.EndsWith(StringTable.StringAt647()))
                    sDBFile = StringTable.StringAt571();
                else if (sDBFile.EndsWith(StringTable.StringAt648()))
                    sDBFile = StringTable.StringAt776();
                else if (sDBFile.EndsWith(StringTable.StringAt649()))
                    sDBFile = StringTable.StringAt777();
                else if (sDBFile.EndsWith(StringTable.StringAt799()))
                    sDBFile = StringTable.StringAt778();
                else if (sDBFile.EndsWith(StringTable.StringAt645()))
                    sDBFile = StringTable.StringAt779();
                else if (sDBFile.EndsWith(StringTable.StringAt633()))
                    sDBFile = StringTable.StringAt780();
                else if (sDBFile.EndsWith(StringTable.StringAt800()))
                    sDBFile = StringTable.StringAt782();
                else if (sDBFile.EndsWith(StringTable.StringAt801()))
                    sDBFile = StringTable.StringAt784();

                // Reverse mapping for preset 6.
                if (sDBFile.ToLower().EndsWith(StringTable.StringAt775()))
                    sExt = StringTable.StringAt646();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt571()))
                    sExt = StringTable.StringAt647();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt776()))
                    sExt = StringTable.StringAt648();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt777()))
                    sExt = StringTable.StringAt649();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt778()) || sDBFile.ToLower().EndsWith(StringTable.StringAt785()))
                    sExt = StringTable.StringAt799();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt779()))
                    sExt = StringTable.StringAt645();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt780()))
                    sExt = StringTable.StringAt633();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt782()))
                    sExt = StringTable.StringAt800();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt784()))
                    sExt = StringTable.StringAt801();
            }
            else if (PresetIndex == 7)
            {
                // Preset 7 mapping, sharing StringAt639 with preset 4.
                if (sDBFile.EndsWith(StringTable.StringAt650()))
                    sDBFile = StringTable.StringAt775();
                else if (sDBFile.EndsWith(StringTable.StringAt651()))
                    sDBFile = StringTable.StringAt571();
                else if (sDBFile.EndsWith(StringTable.StringAt652()))
                    sDBFile = StringTable.StringAt776();
                else if (sDBFile.EndsWith(StringTable.StringAt653()))
                    sDBFile = StringTable.StringAt777();
                else if (sDBFile.EndsWith(StringTable.StringAt802()))
                    sDBFile = StringTable.StringAt778();
                else if (sDBFile.EndsWith(StringTable.StringAt654()))
                    sDBFile = StringTable.StringAt779();
                else if (sDBFile.EndsWith(StringTable.StringAt639()))
                    sDBFile = StringTable.StringAt780();
                else if (sDBFile.EndsWith(StringTable.StringAt803()))
                    sDBFile = StringTable.StringAt782();
                else if (sDBFile.EndsWith(StringTable.StringAt804()))
                    sDBFile = StringTable.StringAt784();

                // Reverse mapping for preset 7.
                if (sDBFile.ToLower().EndsWith(StringTable.StringAt775()))
                    sExt = StringTable.StringAt650();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt571()))
                    sExt = StringTable.StringAt651();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt776()))
                    sExt = StringTable.StringAt652();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt777()))
                    sExt = StringTable.StringAt653();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt778()) || sDBFile.ToLower().EndsWith(StringTable.StringAt785()))
                    sExt = StringTable.StringAt802();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt779()))
                    sExt = StringTable.StringAt654();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt780()))
                    sExt = StringTable.StringAt639();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt782()))
                    sExt = StringTable.StringAt803();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt784()))
                    sExt = StringTable.StringAt804();
            }
            else if (PresetIndex == 8)
            {
                // Preset 8 mapping into the common names.
                if (sDBFile.EndsWith(StringTable.StringAt655()))
                    sDBFile = StringTable.StringAt775();
                else if (sDBFile.EndsWith(StringTable.StringAt656()))
                    sDBFile = StringTable.StringAt571();
                else if (sDBFile.EndsWith(StringTable.StringAt657()))
                    sDBFile = StringTable.StringAt776();
                else if (sDBFile.EndsWith(StringTable.StringAt658()))
                    sDBFile = StringTable.StringAt777();
                else if (sDBFile.EndsWith(StringTable.StringAt805()))
                    sDBFile = StringTable.StringAt778();
                else if (sDBFile.EndsWith(StringTable.StringAt660()))
                    sDBFile = StringTable.StringAt779();
                else if (sDBFile.EndsWith(StringTable.StringAt659()))
                    sDBFile = StringTable.StringAt780();
                else if (sDBFile.EndsWith(StringTable.StringAt806()))
                    sDBFile = StringTable.StringAt782();
                else if (sDBFile.EndsWith(StringTable.StringAt807()))
                    sDBFile = StringTable.StringAt784();

                // Reverse mapping for preset 8.
                if (sDBFile.ToLower().EndsWith(StringTable.StringAt775()))
                    sExt = StringTable.StringAt655();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt571()))
                    sExt = StringTable.StringAt656();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt776()))
                    sExt = StringTable.StringAt657();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt777()))
                    sExt = StringTable.StringAt658();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt778()) || sDBFile.ToLower().EndsWith(StringTable.StringAt785()))
                    sExt = StringTable.StringAt805();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt779()))
                    sExt = StringTable.StringAt660();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt780()))
                    sExt = StringTable.StringAt659();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt782()))
                    sExt = StringTable.StringAt806();
                else if (sDBFile.ToLower().EndsWith(StringTable.StringAt784()))
                    sExt = StringTable.StringAt807();
            }

            // The returned string comes only from the second chain, so a name left unchanged by
            // the first chain can still produce a result if it already ends with a common name.
            return sExt;
        }
        /// <summary>
        /// Decodes the bytes as UTF-8. Invalid sequences become the replacement character U+FFFD,
        /// and a null array throws ArgumentNullException.
        /// </summary>
        public string BinaryToText(byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }
        /// <summary>
        /// Rebuilds the Exchange client with a fresh token; when no token comes, Client is left as
        /// it was, and the failure is not reported.
        /// </summary>
        void ConnectWithOAuth()
        {
            // Any exception, from token acquisition through the mailbox query, is swallowed here.
            try
            {
                // A single scope, taken from StringAt808, is requested for the token.
                string[] scopes = { StringTable.StringAt808() };

                // .Result blocks the calling thread until the account list arrives.
                IEnumerable<IAccount> accounts = authClient.GetAccountsAsync().Result;

                // Uses the first cached account, or null when there is none.
                // WithForceRefresh(true) bypasses any cached token and asks for a new one.
                AuthenticationResult authResult = authClient.AcquireTokenSilent(scopes, accounts.FirstOrDefault()).WithForceRefresh(true).ExecuteAsync().Result;

                string sAccessToken = authResult.AccessToken;

                // The credential is built before the old client is touched, so a failed token
                // request leaves Client and oauthCredential unchanged.
                oauthCredential = new AsposeClient.OAuthNetworkCredential(sAccessToken);

                try
                {
                    // The old client is disposed once the new token is there; an error here,
                    // including a null client, is ignored so reconnecting continues.
                    Client.Dispose();
                }
                catch
                {
                }

                // oauthCredential was assigned just above, so the OAuth form of the client is the
                // one created here.
                if (oauthCredential != null)
                    Client = EWSClient.GetEWSClient(serviceUrl, oauthCredential);
                else
                    Client = EWSClient.GetEWSClient(serviceUrl, this.userNameBox.Text, this.passwordBox.Text);

                // Folder paths given to the new client use '/' as the separator.
                Client.UseSlashAsFolderSeparator = true;
                // If this query throws, Client has already been replaced while mailboxInfo keeps
                // its previous value.
                mailboxInfo = Client.GetMailboxInfo(this.userNameBox.Text);
            }
            catch
            {
            }
        }
    }
}
