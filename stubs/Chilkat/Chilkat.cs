// Replacement for the Chilkat components this program calls (Zip, Tar, Imap), with only the members it uses.
// Zip is written over System.IO.Compression, Tar over SharpZipLib, Imap over MailKit (see StandIn.ImapEndpoint for the
// host it reaches; as in Chilkat, a failed operation returns false). No licence key is asked for:
// UnlockComponent accepts whatever it is given.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using MailKit;
using MailKit.Net.Imap;
using MimeKit;

namespace Chilkat
{
    public class Zip
    {
        private string zipPath;
        private readonly System.Collections.Generic.List<Tuple<string, string>> entries = new System.Collections.Generic.List<Tuple<string, string>>();

        public bool UnlockComponent(string unlockCode) => true;

        public bool NewZip(string path)
        {
            zipPath = path;
            entries.Clear();
            return !string.IsNullOrEmpty(path);
        }

        /// <summary>
        /// Adds the files that a path pattern names ("dir\*" or a directory); with recurse, the files of its sub-folders too,
        /// each under its path relative to the pattern's folder.
        /// </summary>
        public bool AppendFiles(string filePattern, bool recurse)
        {
            string pattern = filePattern.Replace('\\', Path.DirectorySeparatorChar);
            string dir = pattern, mask = "*";
            string last = Path.GetFileName(pattern);
            if (last.IndexOfAny(new[] { '*', '?' }) >= 0 || last.Length == 0)
            {
                dir = Path.GetDirectoryName(pattern);
                mask = last.Length == 0 ? "*" : last;
            }
            if (!Directory.Exists(dir))
                return false;
            var files = Directory.GetFiles(dir, mask, recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            string root = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (string f in files)
                entries.Add(Tuple.Create(Path.GetFullPath(f), Path.GetFullPath(f).Substring(root.Length).Replace('\\', '/')));
            return true;
        }

        public bool WriteZipAndClose()
        {
            if (zipPath == null)
                return false;
            try
            {
                using (var stream = new FileStream(zipPath.Replace('\\', Path.DirectorySeparatorChar), FileMode.Create))
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
                {
                    foreach (var e in entries)
                        archive.CreateEntryFromFile(e.Item1, e.Item2);
                }
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                zipPath = null;
                entries.Clear();
            }
        }
    }

    public class ZipEntry
    {
    }

    public class Tar
    {
        private readonly System.Collections.Generic.List<string> roots = new System.Collections.Generic.List<string>();

        public string WriteFormat { get; set; } = "gnu";

        public bool UnlockComponent(string unlockCode) => true;

        /// <summary>
        /// Adds a directory tree; its entries keep the directory's own name as their first path part.
        /// </summary>
        public bool AddDirRoot(string dirPath)
        {
            string dir = dirPath.Replace('\\', Path.DirectorySeparatorChar);
            if (!Directory.Exists(dir))
                return false;
            roots.Add(Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar));
            return true;
        }

        public bool WriteTarGz(string tarGzPath)
        {
            try
            {
                using (var file = new FileStream(tarGzPath.Replace('\\', Path.DirectorySeparatorChar), FileMode.Create))
                using (var gzip = new GZipOutputStream(file))
                using (var tar = new TarOutputStream(gzip, System.Text.Encoding.UTF8))
                {
                    foreach (string root in roots)
                    {
                        string parent = Path.GetDirectoryName(root);
                        foreach (string path in new[] { root }.Concat(Directory.GetFileSystemEntries(root, "*", SearchOption.AllDirectories)))
                        {
                            bool isDir = Directory.Exists(path);
                            string name = path.Substring(parent.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
                            TarEntry entry = TarEntry.CreateTarEntry(isDir ? name + "/" : name);
                            entry.TarHeader.Mode = isDir ? Convert.ToInt32("755", 8) : Convert.ToInt32("644", 8);
                            entry.TarHeader.TypeFlag = isDir ? TarHeader.LF_DIR : TarHeader.LF_NORMAL;
                            entry.ModTime = File.GetLastWriteTimeUtc(path);
                            entry.Size = isDir ? 0 : new FileInfo(path).Length;
                            tar.PutNextEntry(entry);
                            if (!isDir)
                                using (var input = File.OpenRead(path))
                                    input.CopyTo(tar);
                            tar.CloseEntry();
                        }
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }

    public class Imap
    {
        private readonly ImapClient client = new ImapClient();

        public bool Ssl { get; set; }
        public int Port { get; set; } = 143;

        public bool UnlockComponent(string unlockCode) => true;

        /// <summary>Connects (ending a connection still open) with implicit TLS when Ssl is set.</summary>
        public bool Connect(string hostname)
        {
            try
            {
                if (client.IsConnected)
                    client.Disconnect(true);
                var endpoint = StandIn.ImapEndpoint.Resolve(hostname, Port, Ssl);
                StandIn.ImapEndpoint.Connect(client, endpoint);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool Login(string login, string password)
        {
            try
            {
                client.Authenticate(login, password);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>Makes the mailbox the selected one; false when it does not exist or can't be selected.</summary>
        public bool SelectMailbox(string mailbox)
        {
            try
            {
                IMailFolder folder = StandIn.ImapEndpoint.Find(client, mailbox);
                if (folder == null)
                    return false;
                folder.Open(FolderAccess.ReadWrite);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool CreateMailbox(string mailbox)
        {
            try
            {
                StandIn.ImapEndpoint.CreateFolderPath(client, mailbox);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Uploads a message given as MIME text into the mailbox with the flags given; the server files it under the
        /// message's Date header (now when it has none).
        /// </summary>
        public bool AppendMimeWithFlags(string mailbox, string mimeText, bool seen, bool flagged, bool answered, bool draft)
        {
            try
            {
                IMailFolder folder = StandIn.ImapEndpoint.Find(client, mailbox);
                if (folder == null)
                    return false;
                MimeMessage message = MimeMessage.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(mimeText)));
                var flags = (seen ? MessageFlags.Seen : 0) | (flagged ? MessageFlags.Flagged : 0) | (answered ? MessageFlags.Answered : 0) | (draft ? MessageFlags.Draft : 0);
                folder.Append(message, flags, message.Headers.Contains(HeaderId.Date) ? message.Date : DateTimeOffset.Now);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool Disconnect()
        {
            try
            {
                if (client.IsConnected)
                    client.Disconnect(true);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
