// Replacement for the MailBee.NET parts this program calls: the IMAP client with its session log (over MailKit, see
// StandIn.ImapEndpoint for the host it reaches), the MIME message it uploads (over MimeKit) and the MIME attachment.
// As in MailBee.NET, whose ThrowExceptions is on by default, a failed server operation throws. No licence key is asked
// for: Global.LicenseKey is only kept.
using System;
using System.Collections.Generic;
using System.Globalization;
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

    public class FolderCollection : List<IMailFolder>
    {
    }

    public class Imap
    {
        private readonly MailKit.Net.Imap.ImapClient client;

        public Logger Log { get; } = new Logger();

        public Imap()
        {
            client = new MailKit.Net.Imap.ImapClient(Log);
        }

        /// <summary>Connects with implicit TLS when the port is 993, as MailBee does, else without TLS.</summary>
        public bool Connect(string serverName, int port)
        {
            StandIn.ImapEndpoint.Connect(client, StandIn.ImapEndpoint.Resolve(serverName, port, port == 993));
            return true;
        }

        public bool Login(string accountName, string password)
        {
            client.Authenticate(accountName, password);
            return true;
        }

        public bool SelectFolder(string folderName)
        {
            IMailFolder folder = StandIn.ImapEndpoint.Find(client, folderName) ?? throw new FolderNotFoundException(folderName);
            folder.Open(FolderAccess.ReadWrite);
            return true;
        }

        /// <summary>
        /// The folders whose full name is parent/name (or name when parent is null); subscribedOnly keeps only
        /// subscribed ones.
        /// </summary>
        public FolderCollection DownloadFolders(bool subscribedOnly, string parentFolderName, string folderName)
        {
            var result = new FolderCollection();
            string wanted = StandIn.ImapEndpoint.Normalize(client, (string.IsNullOrEmpty(parentFolderName) ? folderName : parentFolderName + "/" + folderName) ?? string.Empty);
            foreach (IMailFolder f in client.GetFolders(client.PersonalNamespaces[0], subscribedOnly))
            {
                if (string.Equals(f.FullName, wanted, StringComparison.OrdinalIgnoreCase))
                    result.Add(f);
            }
            return result;
        }

        public bool CreateFolder(string folderName)
        {
            StandIn.ImapEndpoint.CreateFolderPath(client, folderName);
            return true;
        }

        /// <summary>
        /// Uploads the message into the folder. flags: IMAP system flags separated by spaces (e.g. @"\Seen"), or null;
        /// dateTimeString: the date the server files it under, as IMAP writes it ("17-Jul-1996 02:44:25 -0700"), or
        /// null for now.
        /// </summary>
        public bool UploadMessage(MailBee.Mime.MailMessage msg, string folderName, string flags, string dateTimeString)
        {
            IMailFolder folder = StandIn.ImapEndpoint.Find(client, folderName) ?? throw new FolderNotFoundException(folderName);
            var messageFlags = MessageFlags.None;
            foreach (string flag in (flags ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                messageFlags |= (MessageFlags)Enum.Parse(typeof(MessageFlags), flag.TrimStart('\\'), true);
            DateTimeOffset date = dateTimeString == null ? DateTimeOffset.Now : DateTimeOffset.ParseExact(dateTimeString.Trim(), "d-MMM-yyyy HH:mm:ss zzz", CultureInfo.InvariantCulture);
            folder.Append(msg.Mime, messageFlags, date);
            return true;
        }

        public bool Disconnect()
        {
            if (client.IsConnected)
                client.Disconnect(true);
            return true;
        }
    }
}

namespace MailBee.Mime
{
    /// <summary>A MIME message.</summary>
    public class MailMessage
    {
        internal MimeKit.MimeMessage Mime { get; private set; }

        /// <summary>Reads the message from its raw MIME bytes; false when they are not a message.</summary>
        public bool LoadMessage(byte[] rawData)
        {
            try
            {
                Mime = MimeKit.MimeMessage.Load(new MemoryStream(rawData));
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }

    /// <summary>A MIME attachment: the program measures its content and disposes of it.</summary>
    public class Attachment : IDisposable
    {
        private readonly MemoryStream content = new MemoryStream();

        public Stream GetStream() => content;

        public void Dispose() => content.Dispose();
    }
}
