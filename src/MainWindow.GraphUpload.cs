using System;
using System.Collections.Generic;
using System.Linq;
using App.Strings;
using Microsoft.Graph.Models;

namespace WelneLix
{
    /// <summary>
    /// ReadFolderStructure's Office 365 upload over Microsoft Graph (item type 11 with advanced settings: modes 23 and
    /// 25). A container's messages go to the mail folder along its path, its contacts to a contact folder and its
    /// appointments to a calendar, in the impersonated user's mailbox (Users[...]) or the signed-in user's (Me). Each
    /// folder is found or made when the first item that needs it comes.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>The mailbox one call writes to, the container's path, and the folders made for it so far.</summary>
        private sealed class GraphTarget
        {
            public string User;
            public string Path;
            public string MailFolderId;
            public string ContactFolderId;
            public string CalendarId;
        }

        /// <summary>The Graph target of a container: the user ConvertExchangeMailboxes impersonates, else the signed-in one.</summary>
        private GraphTarget OpenGraphTarget(string relativeFolderPath)
        {
            return new GraphTarget { User = ImpersonateUsersCheckBox.Checked ? defaultOrganizerAddress : userNameBox.Text, Path = relativeFolderPath };
        }

        /// <summary>
        /// Uploads one item. Without merging, the folders are kept under the run's folder (CurrentTargetName) like the
        /// EWS path's; contact folders and calendars are not nested in Graph, so they are named after that whole path.
        /// When merging, contacts and appointments go to the mailbox's own Contacts and Calendar.
        /// </summary>
        private bool WriteGraphItem(GraphTarget target, StoreItem item)
        {
            bool merge = MergeIntoSingleFolderCheckBox.Checked;
            string name = CurrentTargetName + StringTable.StringAt540() + target.Path.Replace(StringTable.PathSeparator(), StringTable.StringAt540());
            if (item.Contact != null)
            {
                if (target.ContactFolderId == null && !merge)
                    target.ContactFolderId = GraphFolderMade(CreateContactFolder(name, OutputDirectory, target.User, target.User));
                GraphUploaded(CreateTargetContactAsync(item.Contact, target.ContactFolderId, merge, target.User, false, target.User).GetAwaiter().GetResult());
                return true;
            }
            if (item.Calendar != null)
            {
                if (target.CalendarId == null)
                    target.CalendarId = GraphFolderMade(CreateCalendarFolder(name, OutputDirectory, target.User, target.User));
                Event graphEvent = ConvertMapiCalendarToGraphEvent(item.Calendar);
                graphEvent.Attendees = ConvertRecipientsToAttendees(item.Calendar.Attendees);
                Event posted = GraphUploaded(PostCalendarEventAsync(graphEvent, target.User, target.User, target.CalendarId, OutputDirectory).GetAwaiter().GetResult());
                if (item.Calendar.Attachments.Count > 0)
                    GraphUploaded(PostEventAttachmentsAsync(item.Calendar, target.User, posted.Id, target.User, target.CalendarId, OutputDirectory).GetAwaiter().GetResult());
                return true;
            }
            if (target.MailFolderId == null)
            {
                // Merging puts a standard folder's mail, and its subfolders, into the mailbox's own folder.
                string[] segments = target.Path.Split('\\');
                int standard = merge ? Array.FindIndex(segments, GraphDefaultFolders.ContainsKey) : -1;
                if (standard >= 0)
                    target.MailFolderId = GraphMailFolder(target.User, GraphDefaultFolders[segments[standard]], segments.Skip(standard + 1));
                else
                    target.MailFolderId = GraphMailFolder(target.User, StringTable.RootDir(), merge ? segments : new[] { CurrentTargetName }.Concat(segments));
            }
            // The store keeps no read flag; archived mail arrives read.
            GraphUploaded(TransformToOffice365MailAsync(item.Mail, Constants.graphClientTarget, target.MailFolderId, true, target.User, StringTable.aj(), OutputDirectory).GetAwaiter().GetResult());
            return true;
        }

        /// <summary>The mailbox's standard mail folders by their usual names, as Graph names them.</summary>
        private static readonly Dictionary<string, string> GraphDefaultFolders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Inbox", "inbox" }, { "Sent Items", "sentitems" }, { "Sent", "sentitems" }, { "Drafts", "drafts" },
            { "Deleted Items", "deleteditems" }, { "Outbox", "outbox" }, { "Junk E-mail", "junkemail" }, { "Junk Email", "junkemail" }
        };

        /// <summary>The id of the mail folder at the path of names below folderId, each found (ignoring case) or made.</summary>
        private string GraphMailFolder(string user, string folderId, IEnumerable<string> names)
        {
            bool impersonate = ImpersonateUsersCheckBox.Checked;
            Microsoft.Graph.Users.Item.UserItemRequestBuilder users = Constants.graphClientTarget.Users[user];
            Microsoft.Graph.Me.MeRequestBuilder me = Constants.graphClientTarget.Me;
            foreach (string name in names)
            {
                MailFolderCollectionResponse page = impersonate ? users.MailFolders[folderId].ChildFolders.GetAsync().GetAwaiter().GetResult() : me.MailFolders[folderId].ChildFolders.GetAsync().GetAwaiter().GetResult();
                MailFolder found;
                while ((found = page.Value.FirstOrDefault(f => string.Equals(f.DisplayName, name, StringComparison.OrdinalIgnoreCase))) == null && !string.IsNullOrEmpty(page.OdataNextLink))
                    page = impersonate ? users.MailFolders[folderId].ChildFolders.WithUrl(page.OdataNextLink).GetAsync().GetAwaiter().GetResult() : me.MailFolders[folderId].ChildFolders.WithUrl(page.OdataNextLink).GetAsync().GetAwaiter().GetResult();
                MailFolder made = new MailFolder { DisplayName = name };
                folderId = (found ?? (impersonate ? users.MailFolders[folderId].ChildFolders.PostAsync(made).GetAwaiter().GetResult() : me.MailFolders[folderId].ChildFolders.PostAsync(made).GetAwaiter().GetResult())).Id;
            }
            return folderId;
        }

        /// <summary>The folder id a Create...Folder helper gave; they give the root marker when they could not make it.</summary>
        private static string GraphFolderMade(string folderId)
        {
            if (folderId == StringTable.RootDir())
                throw new InvalidOperationException("The folder could not be made in Office 365; the log has the reason.");
            return folderId;
        }

        /// <summary>What an upload helper gave back; they give null when Office 365 did not take the item.</summary>
        private static T GraphUploaded<T>(T result) where T : class
        {
            if (result == null)
                throw new InvalidOperationException("Office 365 did not take the item; the log has the reason.");
            return result;
        }
    }
}
