// Replacement for Aspose.Email's Clients.Imap (ImapClient, ImapFolderInfo) with the members this
// program calls. COMPILE-LEVEL ONLY for now: the constructor keeps the settings and every server
// operation throws NotSupportedException until it is written over MailKit.
using System;

namespace Aspose.Email.Clients.Imap
{
    /// <summary>A connection to an IMAP server (implicit TLS on port 993).</summary>
    public class ImapClient : IDisposable
    {
        public ImapClient(string host, int port, string username, string password)
        {
            Host = host;
            Port = port;
            Username = username;
            Password = password;
        }

        public string Host { get; }

        public int Port { get; }

        public string Username { get; }

        public string Password { get; }

        /// <summary>Milliseconds a server operation may take.</summary>
        public int Timeout { get; set; } = 100000;

        /// <summary>The folder's information; throws when the folder does not exist.</summary>
        public ImapFolderInfo GetFolderInfo(string folderName)
        {
            throw NotYet();
        }

        public bool ExistFolder(string folderName)
        {
            throw NotYet();
        }

        public void CreateFolder(string folderName)
        {
            throw NotYet();
        }

        public void Dispose() { }

        private static Exception NotYet() =>
            new NotSupportedException("IMAP is not implemented yet in the Aspose.Email replacement.");
    }

    public class ImapFolderInfo
    {
        public string Name { get; set; }
    }
}
