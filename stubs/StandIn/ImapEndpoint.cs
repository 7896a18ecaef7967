// Shared by the IMAP replacements (Aspose.Email's ImapClient, Chilkat.Imap, MailBee's Imap), all over MailKit.
// Setting WELNELIX_IMAP_REDIRECT ("host:port"): every connection to a host that is not this machine goes there
// instead, so that the fixed provider host names of the webmail modes reach the local test server. The server's
// certificate is checked by the program's own ServicePointManager callback where it has set one.
using System;
using System.Net;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;

namespace StandIn
{
    public static class ImapEndpoint
    {
        public sealed class Target
        {
            public string Host;
            public int Port;
            public bool Ssl;
        }

        public static Target Resolve(string host, int port, bool ssl)
        {
            var target = new Target { Host = host, Port = port, Ssl = ssl };
            string redirect = Environment.GetEnvironmentVariable("WELNELIX_IMAP_REDIRECT");
            if (!string.IsNullOrEmpty(redirect) && !IsLoopback(host))
            {
                int colon = redirect.LastIndexOf(':');
                target.Host = colon > 0 ? redirect.Substring(0, colon) : redirect;
                if (colon > 0)
                    target.Port = int.Parse(redirect.Substring(colon + 1));
            }
            return target;
        }

        private static bool IsLoopback(string host)
        {
            if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase))
                return true;
            return IPAddress.TryParse(host, out IPAddress address) && IPAddress.IsLoopback(address);
        }

        public static void Connect(ImapClient client, Target target)
        {
            var callback = ServicePointManager.ServerCertificateValidationCallback;
            if (callback != null)
                client.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => callback(sender, certificate, chain, errors);
            client.Connect(target.Host, target.Port, target.Ssl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.None);
        }

        /// <summary>
        /// Finds a folder by its full path, or null.
        /// </summary>
        public static IMailFolder Find(ImapClient client, string path)
        {
            try
            {
                return client.GetFolder(Normalize(client, path));
            }
            catch (FolderNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates every missing level of a folder path and returns the last one.
        /// </summary>
        public static IMailFolder CreateFolderPath(ImapClient client, string path)
        {
            var ns = client.PersonalNamespaces[0];
            IMailFolder parent = client.GetFolder(ns);
            char sep = parent.DirectorySeparator == '\0' ? '/' : parent.DirectorySeparator;
            IMailFolder folder = parent;
            foreach (string part in Normalize(client, path).Split(new[] { sep }, StringSplitOptions.RemoveEmptyEntries))
            {
                IMailFolder next;
                try
                {
                    next = folder.GetSubfolder(part);
                }
                catch (FolderNotFoundException)
                {
                    next = folder.Create(part, true);
                }
                folder = next;
            }
            return folder;
        }

        private static string Normalize(ImapClient client, string path)
        {
            char sep = client.PersonalNamespaces.Count > 0 ? client.PersonalNamespaces[0].DirectorySeparator : '/';
            return path.Replace('\\', sep).Replace('/', sep).Trim(sep);
        }
    }
}
