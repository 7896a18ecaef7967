using System;
using System.IO;
using System.Data.OleDb;
using System.Security;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using App.Strings;
using Stubs;


namespace WelneLix
{
    /// <summary>
    /// Main window.
    /// </summary>
    public partial class MainWindow : System.Windows.Forms.Form
    {
        #region Helper methods
        /// <summary>
        /// Create zip file.
        /// </summary>
        /// <param name="strDirectory">Directory for create zip file</param>
        /// <param name="strZipedfileName">Zip file path</param>
        private void CreateZipArchive(string strDirectory, string strZipedfileName)
        {
            System.IO.FileStream strmZipFile = null;

            try
            {
                // next position
                UInt64 headerOffset = 0;

                // a list with var Length
                List<UInt64> offsetList = new List<UInt64>();

                // look for the entries 
                string[] strEntries = Directory.GetFileSystemEntries(strDirectory, StringTable.StringAt718(), SearchOption.AllDirectories);
                
                // Create zip and open it
                strmZipFile = System.IO.File.Create(strZipedfileName);

                // creating the initial elements for zip file	
                // local file header signature     4 bytes  (0x04034b50)
                // version needed to extract       2 bytes
                // general purpose bit flag        2 bytes
                // compression method              2 bytes
                byte[] byteBuffer = { 0x50, 0x4b, 0x03, 0x04, 0x2d, 0x00, 0x00, 0x08, 0x00, 0x00 };

                UInt64 sizeStream;

                // define a buffer
                byte[] headerByte;
                UInt64 sizeStreamCD;
                byte[] cdCount;
                byte[] offset;

                // to work, look for the entries, if there are entries
                foreach (string strEntrie in strEntries)
                {
                    try
                    {
                        // load each entry info into this info
                        FileSystemInfo fileSystemInfo = new FileInfo(strEntrie);

                        // Here we push the entry name in a specific format that zip expects, to copy it into the zip later.
                        string strEntryName = strEntrie;

                        // Remove the path where we are
                        strEntryName = strEntryName.Remove(0, strDirectory.Length + 1);

                        // change "\" for "/" (as expected for *.zip file)
                        strEntryName = strEntryName.Replace(StringTable.PathSeparator(), StringTable.StringAt540());

                        // if its a directory, add "/" at the end of the name
                        if ((fileSystemInfo.Attributes & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory)
                            strEntryName += StringTable.StringAt540();

                        offsetList.Add((UInt64)strmZipFile.Position);

                        strmZipFile.Write(byteBuffer, 0, 10);

                        #region Modification time
                        try
                        {
                            // last mod file time and date
                            byte[] byteData = { 0x23, 0x3e, 0xa7, 0x4c };
                            strmZipFile.Write(byteData, 0, 4);

                        }
                        catch (Exception ext)
                        {
                            MessageBox.Show(ext.Message);
                        }

                        #endregion

                        string strFileData = string.Empty;

                        // crc-32                      4 bytes
                        int sizeFile = 0;

                        try
                        {
                            if ((fileSystemInfo.Attributes & System.IO.FileAttributes.Directory) != System.IO.FileAttributes.Directory)
                            {
                                // if it isn't a directory
                                // read all file
                                byte[] fileDataArray = System.IO.File.ReadAllBytes(strEntrie);

                                // we calculate the crc32 of the file content
                                UInt32 crc = Crc32Calculator.Compute(fileDataArray);
                                offset = new byte[4];
                                offset[3] = (byte)((crc >> 24) & 0xFF);
                                offset[2] = (byte)((crc >> 16) & 0xFF);
                                offset[1] = (byte)((crc >> 8) & 0xFF);
                                offset[0] = (byte)(crc & 0xFF);

                                strmZipFile.Write(offset, 0, 4);
                                sizeFile = fileDataArray.Length;
                                strFileData = System.Text.Encoding.UTF8.GetString(fileDataArray);
                            }
                            else
                            {
                                offset = new byte[] { 0x00, 0x00, 0x00, 0x00 };
                                strmZipFile.Write(offset, 0, 4);
                            }
                        }
                        catch { throw; }

                        // LENGTH
                        byte[] lengthBuffer = new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };
                        strmZipFile.Write(lengthBuffer, 0, 8);

                        // file name length            2 bytes
                        // extra field length          2 bytes
                        string fileNameString = strEntryName;
                        short fileNameLength = (short)System.Text.Encoding.UTF8.GetByteCount(fileNameString);

                        byte fileNameLengthBype1;
                        fileNameLengthBype1 = (byte)fileNameLength;
                        strmZipFile.WriteByte(fileNameLengthBype1);

                        byte fileNameLengthByte2;
                        fileNameLengthByte2 = (byte)(fileNameLength >> 8);
                        strmZipFile.WriteByte(fileNameLengthByte2);

                        // extra field length          2 bytes
                        byte[] extraLengthBuffer = new byte[] { 0x14, 0x00 };
                        strmZipFile.Write(extraLengthBuffer, 0, 2);

                        // Extra fields.
                        // now write "File name" at 30 position + header size
                        // 0x0001 (identifies the header, tells us is a ZIP64)
                        byte[] fileData = System.Text.Encoding.UTF8.GetBytes(fileNameString);
                        strmZipFile.Write(fileData, 0, fileData.Length);

                        byte[] extraHeaderBuffer = new byte[] { 0x01, 0x00, 0x10, 0x00 };
                        strmZipFile.Write(extraHeaderBuffer, 0, 4);

                        // here we copy the size of the file
                        byte[] compressSizeArray = new byte[4];
                        compressSizeArray[3] = (byte)((sizeFile >> 24) & 0xFF);
                        compressSizeArray[2] = (byte)((sizeFile >> 16) & 0xFF);
                        compressSizeArray[1] = (byte)((sizeFile >> 8) & 0xFF);
                        compressSizeArray[0] = (byte)((sizeFile) & 0xFF);

                        strmZipFile.Write(compressSizeArray, 0, 4);

                        byte[] unCompressSize = new byte[4];
                        strmZipFile.Write(unCompressSize, 0, 4);

                        strmZipFile.Write(compressSizeArray, 0, 4);
                        strmZipFile.Write(unCompressSize, 0, 4);

                        // if it is not a directory, we copy the content to the stream
                        if ((fileSystemInfo.Attributes & System.IO.FileAttributes.Directory) != System.IO.FileAttributes.Directory)
                        {
                            byte[] byteArrayData = System.IO.File.ReadAllBytes(strEntrie);
                            strmZipFile.Write(byteArrayData, 0, byteArrayData.Length);
                        }

                    }
                    // An entry that cannot be read (a file locked or gone) would leave its header
                    // without its data: the archive fails as a whole, for the caller to report.
                    catch { throw; }
                }

                // local headers completed.
                sizeStream = (UInt64)strmZipFile.Position;

                // Central Directory
                // signature 4 bytes  (0x02014b50)
                byte[] centralDirectory2 = { 0x50, 0x4b, 0x01, 0x02, 0x2d, 0x00, 0x0a, 0x00, 0x00, 0x08, 0x00, 0x00 };

                // here we repeat the values before to format headers

                // count
                int countValue2 = 0;

                // look for the entries, if there are entries
                foreach (string filesEntries in strEntries)
                {
                    try
                    {
                        // load info for each entry into this
                        FileSystemInfo fileSystemInfo = new FileInfo(filesEntries);

                        // Here we push the entry name in a specific format that zip expects to copy it into the zip then.
                        string strEntryName = filesEntries;

                        // deleted the first part of the path for the entry
                        strEntryName = strEntryName.Remove(0, strDirectory.Length + 1);

                        // change "\" for "/" (as expected for zip file)
                        strEntryName = strEntryName.Replace(StringTable.PathSeparator(), StringTable.StringAt540());

                        // if its a directory, add "/" at the end of the name
                        if ((fileSystemInfo.Attributes & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory)
                            strEntryName += StringTable.StringAt540();

                        // starts of header
                        strmZipFile.Write(centralDirectory2, 0, 12);

                        // last mod file time and date
                        try
                        {
                            byte[] byteData = { 0x23, 0x3e, 0xa7, 0x4c };
                            strmZipFile.Write(byteData, 0, 4);
                        }
                        catch (Exception ext)
                        {
                            MessageBox.Show(ext.Message);
                        }
                        string strData = string.Empty;
                        int sizeFile = 0;

                        try
                        {
                            if ((fileSystemInfo.Attributes & System.IO.FileAttributes.Directory) != System.IO.FileAttributes.Directory)
                            {
                                // if is not a directory
                                // read all file.
                                byte[] filesData = System.IO.File.ReadAllBytes(filesEntries);

                                // we calculate the crc32 of the file content
                                UInt32 crc = Crc32Calculator.Compute(filesData);
                                cdCount = new byte[4];
                                cdCount[3] = (byte)((crc >> 24) & 0xFF);
                                cdCount[2] = (byte)((crc >> 16) & 0xFF);
                                cdCount[1] = (byte)((crc >> 8) & 0xFF);
                                cdCount[0] = (byte)((crc) & 0xFF);

                                strmZipFile.Write(cdCount, 0, 4);


                                sizeFile = filesData.Length;
                                strData = System.Text.Encoding.UTF8.GetString(filesData);

                            }
                            else
                            {
                                byte[] cdFileSize = new byte[4];
                                strmZipFile.Write(cdFileSize, 0, 4);
                            }
                        }
                        catch { throw; }

                        // length
                        byte[] byteBuffers = { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };
                        strmZipFile.Write(byteBuffers, 0, 8);

                        // file name length            2 bytes
                        // extra field length          2 bytes
                        // file comment length         2 bytes
                        // disk number                 2 bytes
                        // internal file attributes    2 bytes
                        // external file attributes    4 bytes
                        // relative offset of local header 4 bytes

                        string fileNameString = strEntryName;
                        short fileNameLength = (short)System.Text.Encoding.UTF8.GetByteCount(fileNameString);

                        byte cdFileNameLength1;
                        cdFileNameLength1 = (byte)fileNameLength;
                        strmZipFile.WriteByte(cdFileNameLength1);

                        byte cdFileNameLength2;
                        cdFileNameLength2 = (byte)(fileNameLength >> 8);
                        strmZipFile.WriteByte(cdFileNameLength2);

                        byte[] byteBuffer1s = { 0x1c, 0x00 };		//	28 bytes is the extra field size including the 0x0001 header.
                        strmZipFile.Write(byteBuffer1s, 0, 2);

                        offset = new byte[8];
                        strmZipFile.Write(offset, 0, 8);

                        byte[] byteBuffer2s = { 0xed, 0x41, 0xff, 0xff, 0xff, 0xff };
                        strmZipFile.Write(byteBuffer2s, 0, 6);

                        // write "File name" at 30 position + size of header
                        // 0x0001 (identifies the header, tells us is a ZIP64)
                        byte[] byteData2 = System.Text.Encoding.UTF8.GetBytes(fileNameString);
                        strmZipFile.Write(byteData2, 0, byteData2.Length);

                        byteBuffer1s = new byte[] { 0x01, 0x00, 0x18, 0x00 };
                        strmZipFile.Write(byteBuffer1s, 0, 4);

                        byte[] fileSizeInBytes = new byte[4];
                        fileSizeInBytes[3] = (byte)((sizeFile >> 24) & 0xFF);
                        fileSizeInBytes[2] = (byte)((sizeFile >> 16) & 0xFF);
                        fileSizeInBytes[1] = (byte)((sizeFile >> 8) & 0xFF);
                        fileSizeInBytes[0] = (byte)((sizeFile) & 0xFF);
                        strmZipFile.Write(fileSizeInBytes, 0, 4);

                        offset = new byte[4];
                        strmZipFile.Write(offset, 0, 4);
                        strmZipFile.Write(fileSizeInBytes, 0, 4);
                        strmZipFile.Write(offset, 0, 4);

                        // from entry header start position
                        byte[] byteBufferHeader = new byte[8];
                        byteBufferHeader[7] = (byte)((offsetList[countValue2] >> 56) & 0xFF);
                        byteBufferHeader[6] = (byte)((offsetList[countValue2] >> 48) & 0xFF);
                        byteBufferHeader[5] = (byte)((offsetList[countValue2] >> 40) & 0xFF);
                        byteBufferHeader[4] = (byte)((offsetList[countValue2] >> 32) & 0xFF);
                        byteBufferHeader[3] = (byte)((offsetList[countValue2] >> 24) & 0xFF);
                        byteBufferHeader[2] = (byte)((offsetList[countValue2] >> 16) & 0xFF);
                        byteBufferHeader[1] = (byte)((offsetList[countValue2] >> 8) & 0xFF);
                        byteBufferHeader[0] = (byte)((offsetList[countValue2]) & 0xFF);
                        strmZipFile.Write(byteBufferHeader, 0, 8);

                        // end structure of central directory entry
                        countValue2 += 1;
                    }
                    catch { throw; }

                } // end correct entries

                // lets finish the file zip.
                headerOffset = (UInt64)strmZipFile.Position;

                // Here we finish with the ZIP64 headers
                // ZIP64 END OF CENTRAL
                byte[] byteBuffer3s = { 0x50, 0x4b, 0x06, 0x06, 0x2c, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x2d, 0x00, 0x0a, 0x00 };

                try
                {
                    strmZipFile.Write(byteBuffer3s, 0, byteBuffer3s.Length);
                }
                catch { }

                // number of this disk and number of the disk with the start of the central directory
                offset = new byte[8];
                strmZipFile.Write(offset, 0, 8);

                // total number of entries in the central directory on this disk
                cdCount = new byte[4];
                cdCount[3] = (byte)((offsetList.Count >> 24) & 0xFF);
                cdCount[2] = (byte)((offsetList.Count >> 16) & 0xFF);
                cdCount[1] = (byte)((offsetList.Count >> 8) & 0xFF);
                cdCount[0] = (byte)((offsetList.Count) & 0xFF);
                strmZipFile.Write(cdCount, 0, 4);
                strmZipFile.Write(offset, 0, 4);

                // total number of entries in the central directory
                strmZipFile.Write(cdCount, 0, 4);
                strmZipFile.Write(offset, 0, 4);

                // size of the central directory   (bytes)
                sizeStreamCD = headerOffset - sizeStream;

                // size of the central directory   (bytes)
                headerByte = new byte[8];
                headerByte[7] = (byte)((sizeStreamCD >> 56) & 0xFF);
                headerByte[6] = (byte)((sizeStreamCD >> 48) & 0xFF);
                headerByte[5] = (byte)((sizeStreamCD >> 40) & 0xFF);
                headerByte[4] = (byte)((sizeStreamCD >> 32) & 0xFF);
                headerByte[3] = (byte)((sizeStreamCD >> 24) & 0xFF);
                headerByte[2] = (byte)((sizeStreamCD >> 16) & 0xFF);
                headerByte[1] = (byte)((sizeStreamCD >> 8) & 0xFF);
                headerByte[0] = (byte)((sizeStreamCD) & 0xFF);
                strmZipFile.Write(headerByte, 0, 8);

                // offset of start of central directory with respect to the starting disk number     (bytes)
                sizeStreamCD = sizeStream;
                headerByte = new byte[8];
                headerByte[7] = (byte)((sizeStreamCD >> 56) & 0xFF);
                headerByte[6] = (byte)((sizeStreamCD >> 48) & 0xFF);
                headerByte[5] = (byte)((sizeStreamCD >> 40) & 0xFF);
                headerByte[4] = (byte)((sizeStreamCD >> 32) & 0xFF);
                headerByte[3] = (byte)((sizeStreamCD >> 24) & 0xFF);
                headerByte[2] = (byte)((sizeStreamCD >> 16) & 0xFF);
                headerByte[1] = (byte)((sizeStreamCD >> 8) & 0xFF);
                headerByte[0] = (byte)((sizeStreamCD) & 0xFF);
                strmZipFile.Write(headerByte, 0, 8);

                //ZIP64 END OF CENTRAL ARCHIVE_LOCATOR
                byte[] byteBuffer5s = { 0x50, 0x4b, 0x06, 0x07 };
                try
                {
                    strmZipFile.Write(byteBuffer5s, 0, byteBuffer5s.Length);
                }
                catch { }

                // number of the disk with the start of the zip64 end of central directory
                strmZipFile.Write(offset, 0, 4);

                // here we set the correct and final value
                headerByte[7] = (byte)((headerOffset >> 56) & 0xFF);
                headerByte[6] = (byte)((headerOffset >> 48) & 0xFF);
                headerByte[5] = (byte)((headerOffset >> 40) & 0xFF);
                headerByte[4] = (byte)((headerOffset >> 32) & 0xFF);
                headerByte[3] = (byte)((headerOffset >> 24) & 0xFF);
                headerByte[2] = (byte)((headerOffset >> 16) & 0xFF);
                headerByte[1] = (byte)((headerOffset >> 8) & 0xFF);
                headerByte[0] = (byte)((headerOffset) & 0xFF);

                strmZipFile.Write(headerByte, 0, 8);

                // total number of disks
                byteBuffer = new byte[] { 0x01, 0x00, 0x00, 0x00 };
                strmZipFile.Write(byteBuffer, 0, 4);

                byteBuffer5s = new byte[4];
                byteBuffer5s[0] = 0x50;
                byteBuffer5s[1] = 0x4b;
                byteBuffer5s[2] = 0x05;
                byteBuffer5s[3] = 0x06;

                try
                {
                    strmZipFile.Write(byteBuffer5s, 0, byteBuffer5s.Length);
                }
                catch { }

                byteBuffer5s = new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0x00, 0x00 };
                try
                {
                    strmZipFile.Write(byteBuffer5s, 0, byteBuffer5s.Length);
                }
                catch { }

                strmZipFile.Close();
            }
            catch
            {
                // The partly written file is closed and the caller learns that the archive failed.
                if (strmZipFile != null) strmZipFile.Close();
                throw;
            }
        }

        /// <summary>
        /// Export a message into an HTML file built from the template
        /// </summary>
        /// <param name="eml">Mail message</param>
        /// <param name="msg">MAPI message</param>
        /// <param name="fullPath">Path of the HTML file</param>
        /// <param name="sEMLPath">Folder of the message</param>
        private void ExportMessageToFile(Aspose.Email.MailMessage eml, Aspose.Email.Mapi.MapiMessage msg, string fullPath, string sEMLPath)
        {
            try
            {
                // Copy template content.
                #region Copy template contents to individual email folders

                // Get the template file path to read.
                var strTemplateHtmlFileName = strInstallationPath + StringTable.PathSeparator() + StringTable.StringAt719();

                // Copy the template to the output path.
                File.Copy(strTemplateHtmlFileName, fullPath, true);

                // Read file to use it as a template
                byte[] fileData = File.ReadAllBytes(fullPath);
                string strHTML = System.Text.Encoding.UTF8.GetString(fileData);

                #endregion

                #region Attachments
                try
                {
                    string strAttachment = string.Empty;
                    // Create attachment path in output folder.
                    string sAttachmentFolder = sEMLPath + StringTable.PathSeparator() + StringTable.StringAt720();

                    // If email has attachments or direct-embedded attachments inside email body, add attachments string to HTML
                    if (eml.Attachments.Count > 0 || msg.Attachments.Count > 0)
                    {
                        // If message atatchments folder doesn't exist, create it
                        if (Directory.Exists(sAttachmentFolder) == false)
                        {
                            // Create attachments folder for each email that has an attachment inside output folder.
                            Directory.CreateDirectory(sAttachmentFolder);
                        }

                        // If email has attachments, add their string templates to HTML.
                        try
                        {
                            // Header of the attachment list
                            var strAttachmentListStartTemplateString = StringTable.StringAt721();

                            // Concat strings
                            strAttachment = strAttachmentListStartTemplateString + StringTable.StringAt682();
                        }
                        catch { }
                    }

                    // also we need to save the attachments
                    for (int i = 0; i < msg.Attachments.Count; i++)
                    {
                        //we get the attachment
                        Aspose.Email.Mapi.MapiAttachment attachment = msg.Attachments[i];

                        // if the attachment is in the message body, int it's an embedded file 
                        // and have to save it on the email directory
                        if (attachment.DisplayName != null && msg.BodyHtml.Contains(attachment.DisplayName))
                        {
                            try
                            {
                                // We extract the content id of the message to place the image
                                string sCid = string.Empty;

                                try
                                {
                                    if (attachment.Properties.ContainsKey(Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID) || attachment.Properties.ContainsKey(Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID_W))
                                    {
                                        sCid = attachment.Properties.ContainsKey(Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID) ?
                                            attachment.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID].GetString() :
                                            attachment.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID_W].GetString();
                                    }
                                }
                                catch { }

                                // we read the file name of the attachment
                                string sPath = string.Empty;

                                // we look for the filename.
                                if (attachment.LongFileName != null) sPath = attachment.LongFileName;
                                else if (attachment.DisplayName != null) sPath = attachment.DisplayName;
                                else if (attachment.FileName != null) sPath = attachment.FileName;

                                //we create our file name
                                string fileName = sAttachmentFolder + StringTable.PathSeparator() + sPath;

                                // the attachment has to stay inside the attachments folder
                                if (!IsPathInsideFolder(sAttachmentFolder, fileName)) continue;

                                // here we save the attachment file
                                attachment.Save(fileName);

                                // here we set extra attributes of our html string for attachments
                                // first we get the size of the file, that will be needed
                                if (File.Exists(fileName))
                                {
                                    // we get the size for the file
                                    long fileSize = new System.IO.FileInfo(fileName).Length;

                                    //we start formatting the menu entry
                                    string menuEntry = StringTable.StringAt723() + StringTable.AttributeSeparator();

                                    // we load a file extension if it has
                                    string Extension = string.Empty;
                                    if (attachment.Extension != null)
                                    {
                                        Extension = attachment.Extension;
                                    }
                                    else
                                    {
                                        // set last dot as a limit for get extension, if any
                                        int i2 = sPath.LastIndexOf(StringTable.ExtensionSeparator());

                                        // if there is extension, lets get it 
                                        if (i2 != -1) Extension = sPath.Substring(i2 + 1);
                                    }   // here we close the extension for the attachment

                                    // from this point we format the html string of the entry
                                    // first the extension
                                    menuEntry += StringTable.StringAt724() + StringTable.StringAt663() + Extension + StringTable.StringAt663() + StringTable.AttributeSeparator();

                                    // now the size, formatted to show it correctly.
                                    String sizeWithFormatToString = StringTable.StringAt725();
                                    string sizeForAttachemnt = fileSize.ToString(sizeWithFormatToString);
                                    menuEntry += StringTable.StringAt726() + StringTable.StringAt663() + sizeForAttachemnt + StringTable.StringAt663() + StringTable.AttributeSeparator();

                                    // here we look for the file content id, if it has a value this block will show it.
                                    if (sCid.Length > 0) menuEntry += StringTable.StringAt727() + StringTable.StringAt663() + sCid + StringTable.StringAt663() + StringTable.AttributeSeparator();

                                    // here we look for the file mime type
                                    menuEntry += StringTable.StringAt728() + StringTable.StringAt663() + attachment.MimeTag.ToString() + StringTable.StringAt663() + StringTable.AttributeSeparator();

                                    // here we write the file name into the string for display it later.
                                    menuEntry += StringTable.StringAt729() + StringTable.StringAt663() + sPath + StringTable.StringAt663() + StringTable.AttributeSeparator();

                                    // and final the path where we save the attachment.
                                    string strPath = string.Empty;
                                    strPath = fileName.Remove(0, outputPathBox.Text.Length + 1);
                                    strPath = strPath.Replace(StringTable.PathSeparator(), StringTable.StringAt540());
                                    menuEntry += StringTable.StringAt730() + StringTable.StringAt663() + strPath + StringTable.StringAt663() + StringTable.StringAt731();

                                    // and we concat the string with the menuEntry that we create above.
                                    strAttachment += menuEntry;
                                }
                            }
                            catch { }
                        }
                    }

                    // or regular attachment that are outside the email body

                    foreach (Aspose.Email.Attachment attachment in eml.Attachments)
                    {
                        try
                        {
                            string sPath = sAttachmentFolder + StringTable.PathSeparator() + attachment.Name;
                            if (!IsPathInsideFolder(sAttachmentFolder, sPath)) continue;
                            attachment.Save(sPath);

                            if (File.Exists(sPath))
                            {
                                long fileSize = new System.IO.FileInfo(sPath).Length;
                                string menuEntry = StringTable.StringAt723() + StringTable.AttributeSeparator();

                                string Extension = string.Empty;
                                int i2 = attachment.Name.LastIndexOf(StringTable.ExtensionSeparator());
                                if (i2 != -1)
                                {
                                    Extension = attachment.Name.Substring(i2 + 1);
                                }
                                menuEntry += StringTable.StringAt724() + StringTable.StringAt663() + Extension + StringTable.StringAt663() + StringTable.AttributeSeparator();

                                String sFormat = StringTable.StringAt725();
                                string sSize = fileSize.ToString(sFormat);
                                menuEntry += StringTable.StringAt726() + StringTable.StringAt663() + sSize + StringTable.StringAt663() + StringTable.AttributeSeparator();

                                menuEntry += StringTable.StringAt728() + StringTable.StringAt663() + attachment.ContentType.MediaType.ToString() + StringTable.StringAt663() + StringTable.AttributeSeparator();
                                menuEntry += StringTable.StringAt729() + StringTable.StringAt663() + attachment.Name + StringTable.StringAt663() + StringTable.AttributeSeparator();
                                string strPath = string.Empty;
                                strPath = sPath.Remove(0, outputPathBox.Text.Length + 1);
                                strPath = strPath.Replace(StringTable.PathSeparator(), StringTable.StringAt540());
                                menuEntry += StringTable.StringAt730() + StringTable.StringAt663() + strPath + StringTable.StringAt663() + StringTable.StringAt731();
                                strAttachment += menuEntry;
                            }
                        }
                        catch { }
                    }

                    // if there are attachments, we close the list and insert it into the html.
                    if (eml.Attachments.Count > 0 || msg.Attachments.Count > 0)
                    {
                        //add the closing of the list to the replacement string.
                        strAttachment += StringTable.StringAt722();

                        // we look for the place where the list goes
                        string attrStart = StringTable.StringAt732();
                        int start = strHTML.IndexOf(attrStart, 0);

                        //here we include the variable into the string
                        strHTML = strHTML.Insert(start, strAttachment);
                    }
                }
                catch { }

                #endregion
                // End attachments.

                // --- start body

                #region Body

                try
                {
                    // this block distinguish between html and text.
                    string contentOfBodyStart = string.Empty;

                    string contentOfBodyEnd = string.Empty;

                    if (msg.BodyType == Aspose.Email.Mapi.BodyContentType.Html)
                    {
                        contentOfBodyStart = StringTable.StringAt733();
                        contentOfBodyEnd = StringTable.StringAt734();
                    }
                    else
                    {
                        contentOfBodyStart = StringTable.StringAt732();
                        contentOfBodyEnd = StringTable.StringAt735();
                    }

                    // now we clean the block between the definition markers from the HTML, in order to have available the space for enter later.

                    int start = strHTML.IndexOf(contentOfBodyStart, 0);
                    int end = strHTML.IndexOf(contentOfBodyEnd, start);
                    end += contentOfBodyEnd.Length;
                    strHTML = strHTML.Remove(start, end - start);

                    // here we need to format the body message
                    string body1 = string.Empty;
                    string bodyText = string.Empty;

                    if (msg.BodyType == Aspose.Email.Mapi.BodyContentType.Html)
                    {
                        bodyText = msg.BodyHtml;
                    }
                    else
                    {
                        bodyText = msg.Body;
                    }

                    // let's clean the current body.
                    bodyText = bodyText.Replace(StringTable.StringAt679(), StringTable.StringAt680());
                    bodyText = bodyText.Replace(StringTable.StringAt672(), StringTable.StringAt681());

                    // and we create the contetn to insert at the definition place
                    body1 = contentOfBodyStart + StringTable.StringAt682()
                        + bodyText
                        + contentOfBodyEnd;

                    // here we insert the content at the place we cleaned before.
                    strHTML = strHTML.Insert(start, body1);
                }
                catch { }

                #endregion

                // -- end body

                // -- start cc

                #region CC
                try
                {
                    // we start to see if the email has this value.

                    string cc = string.Empty;
                    if (eml.CC.Count > 0) cc += StringTable.StringAt736();

                    for (int i = 0; i < eml.CC.Count; i++)
                    {
                        // there are 2 different parts of the value.
                        string userName = eml.CC[i].User;
                        string userMail = eml.CC[i].Address;

                        // now we start to create the entry for this value.
                        cc += StringTable.StringAt737();

                        // first, the address
                        cc += StringTable.StringAt707() + StringTable.StringAt663() + userMail + StringTable.StringAt663() + StringTable.AttributeSeparator();

                        // later, the name
                        cc += StringTable.StringAt738() + StringTable.StringAt663() + userName + StringTable.StringAt663() + StringTable.AttributeSeparator();

                        // and close the entry
                        cc += StringTable.StringAt739();
                    }

                    // close the string.
                    if (eml.CC.Count > 0) cc += StringTable.StringAt740();

                    if (eml.CC.Count > 0 && cc.Length > 0)
                    {
                        string attrStart1 = StringTable.StringAt741();

                        // we get the place where we need to set the value
                        int start3 = strHTML.IndexOf(attrStart1, 0);

                        // now we set the correct value
                        strHTML = strHTML.Insert(start3, cc);
                    }   // close if for the case of 'CC' values.
                }
                catch { }

                #endregion
                // -- end cc

                // -- start from.

                #region From

                try
                {
                    string fromDefinition = StringTable.StringAt742();
                    string fromEndDefinition = StringTable.StringAt743();

                    // we clean up this block before continue with the flow
                    int startFromBlock = strHTML.IndexOf(fromDefinition, 0);
                    int endFromBlock = strHTML.IndexOf(fromEndDefinition, startFromBlock);
                    endFromBlock += fromEndDefinition.Length;
                    strHTML = strHTML.Remove(startFromBlock, endFromBlock - startFromBlock);

                    // to do it we need to replicate the same path than previous code block

                    string from = StringTable.StringAt744();
                    for (int i = 0; i < (eml.From == null ? 0 : 1); i++)
                    {
                        string userName = eml.From.User;
                        string userMail = eml.From.Address;

                        from += StringTable.StringAt737();

                        from += StringTable.StringAt707() + StringTable.StringAt663() + userMail + StringTable.StringAt663() + StringTable.AttributeSeparator();

                        from += StringTable.StringAt738() + StringTable.StringAt663() + userName + StringTable.StringAt663() + StringTable.AttributeSeparator();

                        from += StringTable.StringAt739();
                    }   // end of squema for the string of from.

                    // close the string
                    from += StringTable.StringAt743();
                    // prepare the correct value.

                    strHTML = strHTML.Insert(startFromBlock, from);
                }
                catch { }

                #endregion
                // -- end from

                // -- start to

                #region to
                try
                {
                    string toDefinition = StringTable.StringAt741();
                    string toEndDefinition = StringTable.StringAt745();

                    // we send a cleaning the block to prepare the insertion point.
                    int startFromBlock1 = strHTML.IndexOf(toDefinition, 0);
                    int endFromBlock1 = strHTML.IndexOf(toEndDefinition, startFromBlock1);
                    endFromBlock1 += toEndDefinition.Length;
                    strHTML = strHTML.Remove(startFromBlock1, endFromBlock1 - startFromBlock1);

                    // here we put the information that we need into the tag
                    string to = StringTable.StringAt746();

                    // to insert the correct value, we repeat the logic than other encountered place
                    for (int i = 0; i < eml.To.Count; i++)
                    {
                        string userName = eml.To[i].User;
                        string userMail = eml.To[i].Address;

                        to += StringTable.StringAt737();

                        to += StringTable.StringAt707() + StringTable.StringAt663() + userMail + StringTable.StringAt663() + StringTable.AttributeSeparator();

                        to += StringTable.StringAt738() + StringTable.StringAt663() + userName + StringTable.StringAt663() + StringTable.AttributeSeparator();

                        to += StringTable.StringAt739();
                    }   // end of scheme for the string of To.

                    // here we close the string.
                    to += StringTable.StringAt745();

                    //here we insert the content in the correct place.
                    strHTML = strHTML.Insert(startFromBlock1, to);
                }
                catch { }

                #endregion
                // -- end to 

                //--start subject
                #region Subject
                try
                {
                    // the next block is for look the correct place.
                    string subjectDefinition = StringTable.StringAt747();
                    string subjectEndDefinition = StringTable.StringAt748();

                    // then we take care of the block before to insert the correct value
                    int startFromBlock2 = strHTML.IndexOf(subjectDefinition, 0);
                    int endFromBlock2 = strHTML.IndexOf(subjectEndDefinition, startFromBlock2);
                    endFromBlock2 += subjectEndDefinition.Length;
                    strHTML = strHTML.Remove(startFromBlock2, endFromBlock2 - startFromBlock2);

                    // here we orginze the info of the message that we will insert later in the correct place.
                    string subject = subjectDefinition + StringTable.StringAt682() + msg.Subject + subjectEndDefinition;

                    // here we prepare the space for insert the correct content.
                    strHTML = strHTML.Insert(startFromBlock2, subject);

                }
                catch { }

                #endregion
                // -- end subject

                // -- start sent

                #region Sent

                try
                {
                    string sentDefinition = StringTable.StringAt749();
                    string sentEndDefinition = StringTable.StringAt750();

                    // we clean up the place holder first.
                    int startFromBlock3 = strHTML.IndexOf(sentDefinition, 0);
                    int endFromBlock3 = strHTML.IndexOf(sentEndDefinition, startFromBlock3);
                    endFromBlock3 += sentEndDefinition.Length;
                    strHTML = strHTML.Remove(startFromBlock3, endFromBlock3 - startFromBlock3);

                    // later, we format the content of the value that we need to put inside the place holder
                    string dateFormat = eml.Date.Year.ToString() + StringTable.DateSeparator()
                        + eml.Date.Month.ToString() + StringTable.DateSeparator()
                        + eml.Date.Day.ToString() + StringTable.StringAt751() + eml.Date.Hour + StringTable.StringAt752() + eml.Date.Minute + StringTable.StringAt752() + eml.Date.Second;

                    // here we prepare to insert the correct value in the correct place
                    string sent = string.Empty;
                    sent = sentDefinition + StringTable.StringAt682() + dateFormat + sentEndDefinition;

                    // here we prepare the space for put the correct content.
                    strHTML = strHTML.Insert(startFromBlock3, sent);
                }
                catch { }

                #endregion

                // -- end sent

                // -- start received

                #region Received

                try
                {
                    string receivedDefinition = StringTable.StringAt753();
                    string receivedEndDefinition = StringTable.StringAt754();

                    // we clean up the place holder first.
                    int startFromBlock4 = strHTML.IndexOf(receivedDefinition, 0);
                    int endFromBlock4 = strHTML.IndexOf(receivedEndDefinition, startFromBlock4);
                    endFromBlock4 += receivedEndDefinition.Length;
                    strHTML = strHTML.Remove(startFromBlock4, endFromBlock4 - startFromBlock4);

                    // later, we format the content of the value that we need to put inside the place holder
                    string dateFormat = msg.DeliveryTime.Year.ToString() + StringTable.DateSeparator()
                        + msg.DeliveryTime.Month.ToString() + StringTable.DateSeparator()
                        + msg.DeliveryTime.Day.ToString() + StringTable.StringAt751() + msg.DeliveryTime.Hour
                        + StringTable.StringAt752() + msg.DeliveryTime.Minute + StringTable.StringAt752()
                        + msg.DeliveryTime.Second;

                    // here we prepare to insert the correct value in the correct place
                    string received = string.Empty;
                    received = receivedDefinition + StringTable.StringAt682() + dateFormat + receivedEndDefinition;

                    // here we prepare the space for put the correct content.
                    strHTML = strHTML.Insert(startFromBlock4, received);
                }
                catch { }

                #endregion

                // -- end received

                // -- start import

                #region Imported

                try
                {
                    string importDefinition = StringTable.StringAt755();
                    string importEndDefinition = StringTable.StringAt756();

                    // we clean up the place holder first.
                    int startFromBlock5 = strHTML.IndexOf(importDefinition, 0);
                    int endFromBlock5 = strHTML.IndexOf(importEndDefinition, startFromBlock5);
                    endFromBlock5 += importEndDefinition.Length;
                    strHTML = strHTML.Remove(startFromBlock5, endFromBlock5 - startFromBlock5);

                    string dateFormat = string.Empty;

                    dateFormat = msg.DeliveryTime.Year.ToString() + StringTable.DateSeparator()
                            + msg.DeliveryTime.Month.ToString() + StringTable.DateSeparator()
                            + msg.DeliveryTime.Day.ToString()
                            + StringTable.StringAt751() + msg.DeliveryTime.Hour + StringTable.StringAt752() + msg.DeliveryTime.Minute + StringTable.StringAt752() + msg.DeliveryTime.Second;

                    // here we prepare to insert the correct value in the correct place
                    string import = string.Empty;
                    import = importDefinition + StringTable.StringAt682() + dateFormat + importEndDefinition;

                    // here we prepare the space for put the correct content.
                    strHTML = strHTML.Insert(startFromBlock5, import);
                }
                catch { }

                #endregion

                // -- end import

                #region Html body block

                if (msg.BodyType == Aspose.Email.Mapi.BodyContentType.Html)
                {
                    try
                    {
                        string htmlDefinition = StringTable.StringAt757();
                        string htmlEndDefinition = StringTable.StringAt758();

                        // we clean up the place holder first.
                        int startFromBlock6 = strHTML.IndexOf(htmlDefinition, 0);
                        int endFromBlock6 = strHTML.IndexOf(htmlEndDefinition, startFromBlock6);
                        endFromBlock6 += htmlEndDefinition.Length;
                        strHTML = strHTML.Remove(startFromBlock6, endFromBlock6 - startFromBlock6);

                        string htmlBlock = htmlDefinition + StringTable.StringAt759() + htmlEndDefinition;

                        // here we prepare the space for put the correct content.
                        strHTML = strHTML.Insert(startFromBlock6, htmlBlock);
                    }
                    catch { }
                }

                #endregion

                File.WriteAllBytes(fullPath, System.Text.Encoding.UTF8.GetBytes(strHTML));
            }
            catch
            {
                // A template that cannot be copied or a file that cannot be written reaches the
                // caller, which logs the message as not converted.
                throw;
            }
        }

        /// <summary>
        /// Check that a file path resolves to a location inside the given folder
        /// </summary>
        /// <param name="strFolder">Base folder</param>
        /// <param name="strFilePath">File path</param>
        private static bool IsPathInsideFolder(string strFolder, string strFilePath)
        {
            string baseFull = Path.GetFullPath(strFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fileFull = Path.GetFullPath(strFilePath);
            return fileFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Log message to text file
        /// </summary>
        /// <param name="strMessage">Message for log</param>
        private void AppendLogEntry(string strMessage)
        {
            try
            {
                StreamWriter writer;
                FileStream fs = null;
                FileInfo file;

                string strPath = OutputDirectory + StringTable.LogFileName();

                file = new System.IO.FileInfo(strPath);
                if (!file.Exists)
                {
                    fs = file.Create();
                }
                else
                {
                    fs = new FileStream(strPath, FileMode.Append);
                }

                writer = new StreamWriter(fs);
                writer.WriteLine(strMessage);
                writer.Close();
            }
            catch { }
        }

        /// <summary>
        /// Append a line to the log file in the given folder
        /// </summary>
        /// <param name="strMessage">Message for log</param>
        /// <param name="strFolder">Folder of the log file</param>
        private void AppendLineToFile(string strMessage, string strFolder)
        {
            try
            {
                StreamWriter writer;
                FileStream fs = null;
                FileInfo file;

                string strPath = strFolder + StringTable.StringAt760();

                file = new System.IO.FileInfo(strPath);
                if (!file.Exists)
                {
                    fs = file.Create();
                }
                else
                {
                    fs = new FileStream(strPath, FileMode.Append);
                }

                writer = new StreamWriter(fs);
                writer.WriteLine(strMessage);
                writer.Close();
            }
            catch { }
        }
        #endregion
    }
}
