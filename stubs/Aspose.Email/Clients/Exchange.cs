// Replacement for Aspose.Email's Clients.Exchange and Clients.Exchange.WebService (EWSClient,
// IEWSClient, ExchangeMailboxInfo, ExchangeFolderInfo, ExchangeFolderType, ItemChoice) with the
// members this program calls. COMPILE-LEVEL ONLY for now: GetEWSClient throws
// NotSupportedException until the stand-in that keeps mailboxes under a folder is written.
using System;
using System.Net;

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

        public string DisplayName { get; set; }
    }
}

namespace Aspose.Email.Clients.Exchange.WebService
{
    using Aspose.Email.Clients.Exchange;
    using Aspose.Email.PersonalInfo;

    /// <summary>How ImpersonateUser names the user.</summary>
    public enum ItemChoice
    {
        SmtpAddress
    }

    /// <summary>A client of an Exchange mailbox over EWS.</summary>
    public interface IEWSClient : IDisposable
    {
        /// <summary>True when folder paths use '/' between names.</summary>
        bool UseSlashAsFolderSeparator { get; set; }

        ExchangeMailboxInfo GetMailboxInfo();

        ExchangeMailboxInfo GetMailboxInfo(string mailboxAddress);

        /// <summary>Every mailbox of the organisation.</summary>
        Contact[] GetMailboxes();

        void ImpersonateUser(ItemChoice itemChoice, string id);

        ExchangeFolderInfo GetFolderInfo(string folderUri);

        /// <summary>True, with the folder, when parentFolderUri has a subfolder of that name; else false and null.</summary>
        bool FolderExists(string parentFolderUri, string folderName, out ExchangeFolderInfo folderInfo);

        ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName);

        ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName, ExchangeFolderType folderType);
    }

    public static class EWSClient
    {
        public static IEWSClient GetEWSClient(string mailboxUri, ICredentials credentials)
        {
            throw NotYet();
        }

        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password)
        {
            throw NotYet();
        }

        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password, string domain)
        {
            throw NotYet();
        }

        private static Exception NotYet() =>
            new NotSupportedException("The EWS client is not implemented yet in the Aspose.Email replacement.");
    }
}
