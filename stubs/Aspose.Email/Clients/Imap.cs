// Replacement for Aspose.Email's Clients.Imap (ImapClient, ImapMessageFlags) with the members this
// program calls, over MailKit (see StandIn.ImapEndpoint for the host it reaches). As in Aspose.Email, the client
// connects and signs in on its first server operation: implicit TLS on port 993, otherwise STARTTLS when the server
// offers it; a failed connection or sign-in throws from that operation.
using System;
using MailKit;
using StandIn;

namespace Aspose.Email.Clients.Imap
{
    /// <summary>A connection to an IMAP server.</summary>
    public class ImapClient : IDisposable
    {
        private readonly MailKit.Net.Imap.ImapClient client = new MailKit.Net.Imap.ImapClient();
        private readonly bool useOAuth;
        private IMailFolder selected;

        public ImapClient(string host, int port, string username, string password)
        {
            Host = host;
            Port = port;
            Username = username;
            Password = password;
        }

        /// <summary>With useOAuth, authInfo is an access token, sent with SASL XOAUTH2 in place of a password.</summary>
        public ImapClient(string host, int port, string username, string authInfo, bool useOAuth) : this(host, port, username, authInfo)
        {
            this.useOAuth = useOAuth;
        }

        public string Host { get; }

        public int Port { get; }

        public string Username { get; }

        public string Password { get; }

        /// <summary>Milliseconds a server operation may take.</summary>
        public int Timeout { get; set; } = 100000;

        /// <summary>Throws when the folder does not exist (the program reads nothing of the folder's information).</summary>
        public void GetFolderInfo(string folderName) => Folder(folderName);

        public bool ExistFolder(string folderName) => ImapEndpoint.Find(Session(), folderName) != null;

        /// <summary>Creates the folder (and the missing levels above it); throws when the server refuses.</summary>
        public void CreateFolder(string folderName) => ImapEndpoint.CreateFolderPath(Session(), folderName);

        /// <summary>
        /// Uploads the message into the folder, with the message's date as the date the server files it under; returns
        /// the new message's unique id ("" when the server does not tell it).
        /// </summary>
        public string AppendMessage(string folderName, MailMessage message)
        {
            IMailFolder folder = Folder(folderName);
            var date = message.Date == DateTime.MinValue ? DateTimeOffset.Now : new DateTimeOffset(message.Date);
            UniqueId? uid = folder.Append(MimeConversion.ToMime(message), MessageFlags.None, date);
            return uid.HasValue ? uid.Value.Id.ToString() : string.Empty;
        }

        /// <summary>Makes the folder the current one, which AddMessageFlags works on.</summary>
        public void SelectFolder(string folderName)
        {
            IMailFolder folder = Folder(folderName);
            folder.Open(FolderAccess.ReadWrite);
            selected = folder;
        }

        /// <summary>Adds flags to the message of the current folder that has the unique id.</summary>
        public void AddMessageFlags(string uniqueId, ImapMessageFlags flags)
        {
            if (selected == null)
                throw new InvalidOperationException("No folder is selected.");
            selected.AddFlags(new UniqueId(uint.Parse(uniqueId)), flags.Flags, true);
        }

        public void Dispose() => client.Dispose();

        private IMailFolder Folder(string folderName) => ImapEndpoint.Find(Session(), folderName) ?? throw new FolderNotFoundException(folderName);

        /// <summary>The signed-in session, opened on first use.</summary>
        private MailKit.Net.Imap.ImapClient Session()
        {
            if (!client.IsAuthenticated)
            {
                client.Timeout = Timeout;
                if (!client.IsConnected)
                {
                    var target = ImapEndpoint.Resolve(Host, Port, Port == 993);
                    target.StartTls = true;
                    ImapEndpoint.Connect(client, target);
                }
                if (useOAuth)
                    client.Authenticate(new MailKit.Security.SaslMechanismOAuth2(Username, Password));
                else
                    client.Authenticate(Username, Password);
            }
            return client;
        }
    }

    /// <summary>Message flags.</summary>
    public sealed class ImapMessageFlags
    {
        private ImapMessageFlags(MessageFlags flags)
        {
            Flags = flags;
        }

        internal MessageFlags Flags { get; }

        public static ImapMessageFlags IsRead { get; } = new ImapMessageFlags(MessageFlags.Seen);
    }
}
