// Shared by the IMAP replacements (Aspose.Email's ImapClient, Chilkat.Imap, MailBee's Imap), all over MailKit.
// Setting WELNELIX_IMAP_REDIRECT: where connections to hosts that are not this machine go instead, so that the fixed
// provider host names of the webmail modes reach the local test server. Its value is a list of entries separated by
// ';': "name=host:port" redirects only the host called name, "host:port" every other host; the first entry that fits
// wins. A redirected connection keeps the security its caller asked for (TLS on connect for port 993), and the
// server's certificate is checked for the host actually reached, by the program's own ServicePointManager callback
// where it has set one.
// Folder names are full paths, '/' or '\' marking levels; they are sent to the server as they are, in its own
// hierarchy separator, as the real libraries send them.
using System;
using System.Net;
using System.Reflection;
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
            /// <summary>Without Ssl: upgrade with STARTTLS when the server offers it.</summary>
            public bool StartTls;
        }

        public static Target Resolve(string host, int port, bool ssl)
        {
            var target = new Target { Host = host, Port = port, Ssl = ssl };
            string redirect = Environment.GetEnvironmentVariable("WELNELIX_IMAP_REDIRECT");
            if (string.IsNullOrEmpty(redirect) || IsLoopback(host))
                return target;
            foreach (string entry in redirect.Split(';'))
            {
                int equals = entry.IndexOf('=');
                if (equals >= 0 && !string.Equals(entry.Substring(0, equals).Trim(), host, StringComparison.OrdinalIgnoreCase))
                    continue;
                string address = entry.Substring(equals + 1).Trim();
                int colon = address.LastIndexOf(':');
                target.Host = colon > 0 ? address.Substring(0, colon) : address;
                if (colon > 0)
                    target.Port = int.Parse(address.Substring(colon + 1));
                break;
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
            var options = target.Ssl ? SecureSocketOptions.SslOnConnect : target.StartTls ? SecureSocketOptions.StartTlsWhenAvailable : SecureSocketOptions.None;
            client.Connect(target.Host, target.Port, options);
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
        /// Creates every missing level of a folder path and returns the last one; throws when the server refuses one.
        /// </summary>
        public static IMailFolder CreateFolderPath(ImapClient client, string path)
        {
            char sep = Separator(client);
            IMailFolder folder = null;
            string fullName = string.Empty;
            foreach (string part in Normalize(client, path).Split(new[] { sep }, StringSplitOptions.RemoveEmptyEntries))
            {
                fullName = fullName.Length == 0 ? part : fullName + sep + part;
                folder = Find(client, fullName) ?? (folder ?? Root(client, sep)).Create(part, true);
            }
            return folder;
        }

        /// <summary>
        /// The top of the folder tree, under which a CREATE names a top-level folder. MailKit keeps it only when the
        /// personal namespace has no prefix; for a server whose namespace is, e.g., "INBOX." it is made here, so that
        /// the server itself accepts or refuses a top-level name, as it does for the real libraries.
        /// </summary>
        private static IMailFolder Root(ImapClient client, char sep)
        {
            try
            {
                return client.GetFolder(new FolderNamespace(sep, string.Empty));
            }
            catch (FolderNotFoundException)
            {
                const BindingFlags Internal = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
                object engine = typeof(ImapClient).GetField("engine", Internal).GetValue(client);
                return (IMailFolder)engine.GetType().GetMethod("CreateImapFolder", Internal).Invoke(engine, new object[] { string.Empty, FolderAttributes.NoSelect, sep });
            }
        }

        private static char Separator(ImapClient client)
        {
            char sep = client.PersonalNamespaces.Count > 0 ? client.PersonalNamespaces[0].DirectorySeparator : '/';
            return sep == '\0' ? '/' : sep;
        }

        public static string Normalize(ImapClient client, string path)
        {
            char sep = Separator(client);
            return path.Replace('\\', sep).Replace('/', sep).Trim(sep);
        }
    }
}
