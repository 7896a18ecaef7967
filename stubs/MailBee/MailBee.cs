// Replacement for the MailBee.NET parts this program calls: the IMAP client with its session log (over MailKit)
// and the MIME attachment (over MimeKit). No licence key is asked for: Global.LicenseKey is only kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MailKit;

namespace MailBee
{
    public static class Global
    {
        public static string LicenseKey { get; set; }
    }
}

namespace MailBee.ImapMail
{
    /// <summary>
    /// The session log: once Enabled and Filename are set, the protocol exchange is appended to the file until it
    /// reaches MaxSize bytes (0: no limit).
    /// </summary>
    public class Logger : IProtocolLogger
    {
        public bool Enabled { get; set; }
        public string Filename { get; set; }
        public long MaxSize { get; set; }
        public IAuthenticationSecretDetector AuthenticationSecretDetector { get; set; }

        private void Write(string prefix, byte[] buffer, int offset, int count)
        {
            if (!Enabled || string.IsNullOrEmpty(Filename))
                return;
            string path = Filename.Replace('\\', Path.DirectorySeparatorChar);
            if (MaxSize > 0 && File.Exists(path) && new FileInfo(path).Length >= MaxSize)
                return;
            File.AppendAllText(path, prefix + Encoding.UTF8.GetString(buffer, offset, count));
        }

        public void LogConnect(Uri uri) => Write("", Encoding.UTF8.GetBytes("Connected to " + uri + Environment.NewLine), 0, Encoding.UTF8.GetByteCount("Connected to " + uri + Environment.NewLine));
        public void LogClient(byte[] buffer, int offset, int count) => Write("C: ", buffer, offset, count);
        public void LogServer(byte[] buffer, int offset, int count) => Write("S: ", buffer, offset, count);
        public void Dispose() { }
    }

    public class Folder
    {
        public string Name { get; internal set; }
    }

    public class FolderCollection : List<Folder>
    {
    }

    public class Imap : IDisposable
    {
        private readonly MailKit.Net.Imap.ImapClient client;

        public Logger Log { get; } = new Logger();

        public Imap()
        {
            client = new MailKit.Net.Imap.ImapClient(Log);
        }

        internal MailKit.Net.Imap.ImapClient Client => client;

        public bool Connect(string serverName, int port)
        {
            try
            {
                StandIn.ImapEndpoint.Connect(client, StandIn.ImapEndpoint.Resolve(serverName, port, port == 993));
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool Login(string accountName, string password)
        {
            try
            {
                client.Authenticate(accountName, password);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool SelectFolder(string folderName)
        {
            try
            {
                IMailFolder folder = StandIn.ImapEndpoint.Find(client, folderName);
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

        /// <summary>
        /// The folders whose full name is parent/name (or name when parent is null); subscribedOnly keeps only
        /// subscribed ones.
        /// </summary>
        public FolderCollection DownloadFolders(bool subscribedOnly, string parentFolderName, string folderName)
        {
            var result = new FolderCollection();
            var root = client.GetFolder(client.PersonalNamespaces[0]);
            char sep = root.DirectorySeparator == '\0' ? '/' : root.DirectorySeparator;
            string wanted = (string.IsNullOrEmpty(parentFolderName) ? folderName : parentFolderName + sep + folderName) ?? string.Empty;
            wanted = wanted.Replace('\\', sep).Replace('/', sep).Trim(sep);
            foreach (IMailFolder f in client.GetFolders(client.PersonalNamespaces[0], subscribedOnly))
            {
                if (string.Equals(f.FullName, wanted, StringComparison.OrdinalIgnoreCase))
                    result.Add(new Folder { Name = f.FullName });
            }
            return result;
        }

        public bool CreateFolder(string folderName)
        {
            try
            {
                StandIn.ImapEndpoint.CreateFolderPath(client, folderName);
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

        public void Dispose() => client.Dispose();
    }
}

namespace MailBee.Mime
{
    public class Attachment : IDisposable
    {
        private readonly MemoryStream content;

        public Attachment(byte[] data)
        {
            content = new MemoryStream(data, false);
        }

        public Stream GetStream() => content;

        public void Dispose() => content.Dispose();
    }
}
