// Plain stand-in for Aspose.Email's Exchange Web Services client (Clients.Exchange and Clients.Exchange.WebService:
// EWSClient, IEWSClient, ExchangeMailboxInfo, ExchangeFolderInfo, ExchangeFolderType, ItemChoice) with the members this
// program calls. No Exchange server or Office 365 is reached: each server is a folder, named by the host of the EWS
// address, under the folder that setting WELNELIX_EWS_ROOT names (e.g. WELNELIX_EWS_ROOT/exchange.test, or
// WELNELIX_EWS_ROOT/outlook.office365.com for Office 365). A server folder holds
//   accounts      its mailboxes, one a line: address TAB password [TAB impersonation]; a line starting with '#' is skipped
//   <address>/    a mailbox: its root folder, with the well-known folders made at first use
// A folder is a directory (its name with '%', '/' and '\' written %25, %2F, %5C); items are plain files in it: messages
// .eml, contacts .vcf, calendar items .ics. A user signs in with an account's address (or the part before its '@', with
// any domain) and its password, or with a token of the Microsoft sign-in stand-in (StandIn.SignIn) given to an
// account's address; the application's token reaches every mailbox. Only an account marked "impersonation" may
// impersonate the others.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Aspose.Email.Clients.Exchange
{
    public enum ExchangeFolderType
    {
        Appointment,
        Contact
    }

    /// <summary>The well-known folders of a mailbox, as folder URIs.</summary>
    public class ExchangeMailboxInfo
    {
        public string RootUri { get; set; }
        public string InboxUri { get; set; }
        public string DeletedItemsUri { get; set; }
        public string DraftsUri { get; set; }
        public string SentItemsUri { get; set; }
        public string OutboxUri { get; set; }
        public string JournalUri { get; set; }
        public string JunkeMailsUri { get; set; }
        public string CalendarUri { get; set; }
        public string ContactsUri { get; set; }
        public string NotesUri { get; set; }
        public string TasksUri { get; set; }
    }

    /// <summary>A folder of a mailbox.</summary>
    public class ExchangeFolderInfo
    {
        public string Uri { get; set; }
    }
}

namespace Aspose.Email.Clients.Exchange.WebService
{
    using Aspose.Email.Calendar;
    using Aspose.Email.Clients.Exchange;
    using Aspose.Email.Mapi;
    using Aspose.Email.PersonalInfo;

    /// <summary>How ImpersonateUser names the user.</summary>
    public enum ItemChoice
    {
        SmtpAddress
    }

    /// <summary>A client of an Exchange mailbox over EWS.</summary>
    public interface IEWSClient : IDisposable
    {
        /// <summary>True when '/' separates the levels of a folder path; else '\' does.</summary>
        bool UseSlashAsFolderSeparator { get; set; }

        /// <summary>The mailbox of the signed-in (or impersonated) user.</summary>
        ExchangeMailboxInfo GetMailboxInfo();

        ExchangeMailboxInfo GetMailboxInfo(string mailboxAddress);

        /// <summary>Every mailbox of the organisation.</summary>
        Contact[] GetMailboxes();

        /// <summary>Makes the later calls act as that user.</summary>
        void ImpersonateUser(ItemChoice itemChoice, string id);

        ExchangeFolderInfo GetFolderInfo(string folderUri);

        /// <summary>True, with the folder, when folderName (a path) exists under parentFolderUri; else false and null.</summary>
        bool FolderExists(string parentFolderUri, string folderName, out ExchangeFolderInfo folderInfo);

        /// <summary>Creates folderName (a path: missing levels are made too) under parentFolderUri.</summary>
        ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName);

        ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName, ExchangeFolderType folderType);

        /// <summary>Uploads a message into the folder; returns the new item's URI.</summary>
        string AppendMessage(string folderUri, MailMessage message);

        /// <summary>Creates a contact in the folder; returns the new item's URI.</summary>
        string CreateContact(string folderUri, MapiContact contact);

        /// <summary>Creates an appointment in the folder (no invitations are sent here); returns the new item's URI.</summary>
        string CreateAppointment(MapiCalendar appointment, string folderUri, bool suppressInvitations);
    }

    public static class EWSClient
    {
        /// <summary>Signs in to the server of mailboxUri; throws when it can't be reached or refuses the credentials.</summary>
        public static IEWSClient GetEWSClient(string mailboxUri, ICredentials credentials)
        {
            return StandInEwsClient.Connect(mailboxUri, credentials?.GetCredential(new Uri(mailboxUri), "Basic"));
        }

        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password)
        {
            return GetEWSClient(mailboxUri, new NetworkCredential(username, password));
        }

        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password, string domain)
        {
            return GetEWSClient(mailboxUri, new NetworkCredential(username, password, domain));
        }
    }

    internal sealed class StandInEwsClient : IEWSClient
    {
        private sealed class Account
        {
            public string Address;
            public string Password;
            public bool MayImpersonate;
        }

        private static readonly string[] WellKnownFolders = { "Inbox", "Deleted Items", "Drafts", "Sent Items", "Outbox", "Journal", "Junk Email", "Calendar", "Contacts", "Notes", "Tasks" };

        private readonly string folderUriPrefix;
        private readonly string server;
        private readonly Dictionary<string, Account> accounts;
        // The signed-in account; null for the application, which reaches every mailbox.
        private readonly Account principal;
        // The mailbox the calls act for: the principal's own, or the impersonated one.
        private string actingAs;

        private StandInEwsClient(string serviceUrl, string server, Dictionary<string, Account> accounts, Account principal)
        {
            folderUriPrefix = serviceUrl.TrimEnd('/') + "/Folders/";
            this.server = server;
            this.accounts = accounts;
            this.principal = principal;
            actingAs = principal?.Address;
        }

        public bool UseSlashAsFolderSeparator { get; set; }

        internal static StandInEwsClient Connect(string serviceUrl, NetworkCredential credential)
        {
            string host = new Uri(serviceUrl).Host;
            string root = Environment.GetEnvironmentVariable("WELNELIX_EWS_ROOT");
            string server = string.IsNullOrEmpty(root) ? null : Path.Combine(root, host);
            if (server == null || !Directory.Exists(server))
                throw new WebException("The remote name could not be resolved: '" + host + "'", WebExceptionStatus.NameResolutionFailure);

            var accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
            string accountsFile = Path.Combine(server, "accounts");
            foreach (string line in File.Exists(accountsFile) ? File.ReadAllLines(accountsFile) : new string[0])
            {
                string[] fields = line.Split('\t');
                if (fields.Length < 2 || line.StartsWith("#"))
                    continue;
                accounts[fields[0].Trim()] = new Account
                {
                    Address = fields[0].Trim(),
                    Password = fields[1],
                    MayImpersonate = fields.Length > 2 && fields[2].Trim() == "impersonation"
                };
            }

            Account principal = null;
            if (credential is OAuthNetworkCredential oauth)
            {
                string user = StandIn.SignIn.UserOf(oauth.AccessToken);
                if (user == null || (user != StandIn.SignIn.ApplicationUser && !accounts.TryGetValue(user, out principal)))
                    throw Unauthorized();
            }
            else
            {
                principal = credential == null ? null : accounts.Values.FirstOrDefault(a =>
                    string.Equals(a.Address, credential.UserName, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(a.Address.Split('@')[0], credential.UserName, StringComparison.OrdinalIgnoreCase));
                if (principal == null || principal.Password != credential.Password)
                    throw Unauthorized();
            }
            return new StandInEwsClient(serviceUrl, server, accounts, principal);
        }

        private static WebException Unauthorized() =>
            new WebException("The request failed with HTTP status 401: Unauthorized.", WebExceptionStatus.ProtocolError);

        public ExchangeMailboxInfo GetMailboxInfo() => GetMailboxInfo(null);

        public ExchangeMailboxInfo GetMailboxInfo(string mailboxAddress)
        {
            string address = string.IsNullOrEmpty(mailboxAddress) ? actingAs : mailboxAddress.Trim();
            string mailbox = MailboxFolder(address);
            foreach (string name in WellKnownFolders)
                Directory.CreateDirectory(Path.Combine(mailbox, Escape(name)));
            string root = folderUriPrefix + Path.GetFileName(mailbox);
            Func<string, string> uri = name => root + "/" + Escape(name);
            return new ExchangeMailboxInfo
            {
                RootUri = root,
                InboxUri = uri("Inbox"),
                DeletedItemsUri = uri("Deleted Items"),
                DraftsUri = uri("Drafts"),
                SentItemsUri = uri("Sent Items"),
                OutboxUri = uri("Outbox"),
                JournalUri = uri("Journal"),
                JunkeMailsUri = uri("Junk Email"),
                CalendarUri = uri("Calendar"),
                ContactsUri = uri("Contacts"),
                NotesUri = uri("Notes"),
                TasksUri = uri("Tasks")
            };
        }

        public Contact[] GetMailboxes()
        {
            return accounts.Values.Select(a => new Contact(a.Address.Split('@')[0], new MailAddress(a.Address, null))).ToArray();
        }

        public void ImpersonateUser(ItemChoice itemChoice, string id)
        {
            if (principal != null && !principal.MayImpersonate)
                throw new InvalidOperationException("The account does not have permission to impersonate the requested user.");
            if (id == null || !accounts.TryGetValue(id.Trim(), out Account user))
                throw new InvalidOperationException("The impersonation principal name is invalid.");
            actingAs = user.Address;
        }

        /// <summary>The folder of that URI; throws when it does not exist.</summary>
        public ExchangeFolderInfo GetFolderInfo(string folderUri)
        {
            FolderPath(folderUri);
            return new ExchangeFolderInfo { Uri = folderUri };
        }

        public bool FolderExists(string parentFolderUri, string folderName, out ExchangeFolderInfo folderInfo)
        {
            folderInfo = null;
            string path = FolderPath(parentFolderUri);
            string uri = parentFolderUri;
            string[] levels = Levels(folderName);
            if (levels.Length == 0)
                return false;
            foreach (string level in levels)
            {
                path = Subfolder(path, level);
                if (path == null)
                    return false;
                uri += "/" + Path.GetFileName(path);
            }
            folderInfo = new ExchangeFolderInfo { Uri = uri };
            return true;
        }

        public ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName)
        {
            string path = FolderPath(parentFolderUri);
            string uri = parentFolderUri;
            string[] levels = Levels(folderName);
            if (levels.Length == 0)
                throw new ArgumentException("The folder name is empty.", nameof(folderName));
            for (int i = 0; i < levels.Length; i++)
            {
                string existing = Subfolder(path, levels[i]);
                if (existing != null && i == levels.Length - 1)
                    throw new InvalidOperationException("A folder with the specified name already exists.");
                path = existing ?? Directory.CreateDirectory(Path.Combine(path, Escape(levels[i]))).FullName;
                uri += "/" + Path.GetFileName(path);
            }
            return new ExchangeFolderInfo { Uri = uri };
        }

        public ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName, ExchangeFolderType folderType)
        {
            return CreateFolder(parentFolderUri, folderName);
        }

        public string AppendMessage(string folderUri, MailMessage message)
        {
            return Store(folderUri, ".eml", stream => message.Save(stream, SaveOptions.DefaultEml));
        }

        public string CreateContact(string folderUri, MapiContact contact)
        {
            return Store(folderUri, ".vcf", stream =>
            {
                byte[] bytes = new UTF8Encoding(false).GetBytes(contact.ToVCard());
                stream.Write(bytes, 0, bytes.Length);
            });
        }

        public string CreateAppointment(MapiCalendar appointment, string folderUri, bool suppressInvitations)
        {
            return Store(folderUri, ".ics", stream => appointment.Save(stream, AppointmentSaveFormat.Ics));
        }

        public void Dispose()
        {
        }

        private string Store(string folderUri, string extension, Action<Stream> write)
        {
            string name = Guid.NewGuid().ToString("N") + extension;
            using (var stream = new FileStream(Path.Combine(FolderPath(folderUri), name), FileMode.CreateNew))
                write(stream);
            return folderUri + "/" + name;
        }

        // The directory of an account's mailbox, when the calls may reach it.
        private string MailboxFolder(string address)
        {
            if (address == null)
                throw new InvalidOperationException("When making a request as an account that does not have a mailbox, you must specify the mailbox primary SMTP address.");
            if (!accounts.TryGetValue(address, out Account account))
                throw new InvalidOperationException("The SMTP address has no mailbox associated with it.");
            if (principal != null && !string.Equals(account.Address, actingAs, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException("Access is denied. Check credentials and try again.");
            return Path.Combine(server, Escape(account.Address));
        }

        // The directory of a folder URI this stand-in gave out.
        private string FolderPath(string folderUri)
        {
            string[] parts = folderUri == null || !folderUri.StartsWith(folderUriPrefix, StringComparison.OrdinalIgnoreCase)
                ? new string[0] : folderUri.Substring(folderUriPrefix.Length).Split('/');
            string path = parts.Length == 0 ? null : Path.Combine(MailboxFolder(Unescape(parts[0])), Path.Combine(parts.Skip(1).ToArray()));
            if (path == null || !Directory.Exists(path))
                throw new InvalidOperationException("The specified folder could not be found in the store.");
            return path;
        }

        private string[] Levels(string folderPath)
        {
            return (folderPath ?? string.Empty).Split(UseSlashAsFolderSeparator ? '/' : '\\').Where(l => l.Length > 0).ToArray();
        }

        // The subfolder of that name (folder names are compared ignoring case, as Exchange does), or null.
        private static string Subfolder(string path, string name)
        {
            return Directory.GetDirectories(path).FirstOrDefault(d => string.Equals(Unescape(Path.GetFileName(d)), name, StringComparison.OrdinalIgnoreCase));
        }

        private static string Escape(string name) => name.Replace("%", "%25").Replace("/", "%2F").Replace("\\", "%5C");

        private static string Unescape(string name) => Uri.UnescapeDataString(name);
    }
}
