/*
 * Connects to Exchange Web Services with an OAuth token and finds or creates the mailbox folder
 * that imported items should go into. It also saves a message's attachments to disk, looks up a
 * Gmail label id by name, and refreshes target-side tokens for the Graph client.
 * ConnectAndResolveFolder rebuilds the shared Client and mailboxInfo on every call and hands its
 * result back only through the ref targetFolder parameter. The token helpers share static state in
 * MainWindow.Constants: clientApplicationTarget, resultTarget, clientTarget, graphClientTarget and
 * the iAsyncThreadRet flag. Every method catches its own exceptions, so a failure shows up only as
 * a false, a null or an unchanged field, never as a throw.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq.Expressions;
using Aspose.Email;
using Microsoft.Identity.Client;
using App.Strings;
namespace WelneLix
{
    public partial class MainWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Takes a fresh token, opens a new EWS client and then maps the source folder path to a
        /// folder in the target mailbox. Under the merge option with ItemType 11 or 24, well-known
        /// folder names and prefixes are matched first. Otherwise the path is rebuilt from
        /// OLFldrInfo under CurrentTargetName. targetFolder is never reset at the start, so on any
        /// early failure the caller keeps whatever value it passed in.
        /// </summary>
        private void ConnectAndResolveFolder(int ItemType, string mailboxUser, ref Aspose.Email.Clients.Exchange.ExchangeFolderInfo targetFolder, string OLFldrInfo, string fullFldrInfo, bool NotesNote, bool IsContact, bool IsCalendar, bool IsTask, bool IsNote, bool IsDrafts)
        {
            // Every exception, including a failed token request or connection, ends up here and is
            // dropped, so the caller cannot tell a failed connect from a folder that was not
            // found.
            try
            {
                // The previous client is disposed before a new one is assigned. Exceptions are
                // ignored, so a null or already disposed Client does not stop the reconnect.
                try { Client.Dispose(); }
                catch { }
                // The token is taken silently for the first cached account, with a forced refresh.
                // Both async calls are blocked on with .Result, which wraps any failure in an
                // AggregateException that the outer catch swallows.
                string[] scopes = { StringTable.StringAt808() };
                var accounts = authClient.GetAccountsAsync();
                var result = authClient.AcquireTokenSilent(scopes, accounts.Result.FirstOrDefault()).WithForceRefresh(true).ExecuteAsync().Result;
                // oauthCredential is assigned here just before the check below, so the OAuth
                // overload of GetEWSClient is the one that runs after this line.
                oauthCredential = new Aspose.Email.Clients.OAuthNetworkCredential(result.AccessToken);

                //Connect to Exchange Online
                if (oauthCredential != null)
                    Client = Aspose.Email.Clients.Exchange.WebService.EWSClient.GetEWSClient(serviceUrl, oauthCredential);
                else
                    Client = Aspose.Email.Clients.Exchange.WebService.EWSClient.GetEWSClient(serviceUrl, userNameBox.Text, passwordBox.Text);
                // With this flag on, slashes in the folder paths passed to FolderExists and
                // CreateFolder act as separators between levels. The typed CreateFolder calls and
                // the contact and calendar lookups below switch it off around their call.
                Client.UseSlashAsFolderSeparator = true;
                // mailboxInfo holds the URIs of the well-known folders (root, inbox, contacts,
                // calendar and so on). Every lookup below depends on it, so it must be loaded
                // before any folder is resolved.
                mailboxInfo = Client.GetMailboxInfo(userNameBox.Text);

                // Impersonation is tried only when the checkbox is set and ItemType is 11 or 23.
                // Any other type stays in the signed-in user's mailbox.
                if (ImpersonateUsersCheckBox.Checked && (ItemType == 11 || ItemType == 23))
                {
                    // A mailboxUser equal to StringTable.bF() skips impersonation entirely, and
                    // mailboxInfo stays that of userNameBox.Text.
                    if (mailboxUser != StringTable.bF())
                    {
                        try
                        {
                            try
                            {
                                // If impersonation fails, the code still goes on to read the
                                // target user's mailbox info. If that read also throws, no
                                // folder is resolved: the signed-in user's mailbox is dropped so
                                // that nothing of this user lands there.
                                Client.ImpersonateUser(Aspose.Email.Clients.Exchange.WebService.ItemChoice.SmtpAddress, mailboxUser);
                            }
                            catch (Exception)
                            {
                            }
                            mailboxInfo = Client.GetMailboxInfo(mailboxUser);
                        }
                        catch
                        {
                            mailboxInfo = null;
                            return;
                        }
                    }
                }

                // Failures during folder resolution are swallowed separately from connection
                // failures. Client and mailboxInfo stay set even when no folder is found.
                try
                {
                    string LocationFld = string.Empty;
                    // The text from 12 characters past the start of the last StringAt809 match
                    // becomes the location. If fullFldrInfo has no match, OLFldrInfo is used as it
                    // stands. A match that starts fewer than 12 characters before the end makes
                    // Substring throw, and the folder catch below drops the call.
                    int start = fullFldrInfo.LastIndexOf(StringTable.StringAt809());
                    if (start != -1)
                    {
                        LocationFld = fullFldrInfo.Substring(start + 12);
                    }
                    else
                    {
                        LocationFld = OLFldrInfo;
                    }
                    // The merge path applies only to ItemType 11 or 24. Every other type, even
                    // with the merge box checked, takes the else branch that rebuilds the path
                    // under CurrentTargetName.
                    if (MergeIntoSingleFolderCheckBox.Checked && (ItemType == 11 || ItemType == 24))
                    {
                        string Deleted_Items = StringTable.StringAt775();
                        string INBOX = StringTable.StringAt571();
                        string Outbox = StringTable.StringAt776();
                        string Drafts = StringTable.StringAt777();
                        string Sent_Items = StringTable.StringAt778();
                        string Junk = StringTable.StringAt780();
                        string CONTACTS = StringTable.StringAt779();

                        // The labels can be replaced by preset values only when sanitizing is on.
                        // The replaced labels are used only in the prefix checks of the subfolder
                        // branches below. The top-level EndsWith checks keep using the StringTable
                        // constants directly.
                        if (sanitizeNamesCheck.Checked)
                        {
                            LoadPresetLabels(ref Deleted_Items, ref INBOX, ref Outbox, ref Drafts, ref Sent_Items, ref Junk, ref CONTACTS);
                        }

                        try
                        {
                            string OldTokens = string.Empty;
                            if (sanitizeNamesCheck.Checked)
                            {
                                // PresetFolderName can change currentFolderName through ref.
                                // strOldNm is read after that call and keeps the value it
                                // returned. A non-empty return value becomes the new folder name.
                                OldTokens = PresetFolderName(ref currentFolderName);
                            }
                            string strOldNm = currentFolderName;
                            if (OldTokens.Length > 0)
                                currentFolderName = OldTokens;

                            // The first EndsWith that matches wins, in this order: notes, tasks,
                            // inbox, deleted items, drafts, sent items, outbox, journal, then the
                            // two checks on OLFldrInfo. strOldNm is lowercased but EndsWith stays
                            // case-sensitive, so a constant only matches when it is itself
                            // lowercase. The last two checks test OLFldrInfo, not strOldNm.
                            if (strOldNm.ToLower().EndsWith(StringTable.StringAt784()))
                                targetFolder = Client.GetFolderInfo(mailboxInfo.NotesUri);
                            else if (strOldNm.ToLower().EndsWith(StringTable.StringAt782()))
                                targetFolder = Client.GetFolderInfo(mailboxInfo.TasksUri);
                            else if (strOldNm.ToLower().EndsWith(StringTable.StringAt571()))
                                targetFolder = Client.GetFolderInfo(mailboxInfo.InboxUri);
                            else if (strOldNm.ToLower().EndsWith(StringTable.StringAt775()))
                                targetFolder = Client.GetFolderInfo(mailboxInfo.DeletedItemsUri);
                            else if (strOldNm.ToLower().EndsWith(StringTable.StringAt777()))
                                targetFolder = Client.GetFolderInfo(mailboxInfo.DraftsUri);
                            else if (strOldNm.ToLower().EndsWith(StringTable.StringAt778()) || strOldNm.ToLower().EndsWith(StringTable.StringAt785()))
                                targetFolder = Client.GetFolderInfo(mailboxInfo.SentItemsUri);
                            else if (strOldNm.ToLower().EndsWith(StringTable.StringAt776()))
                                targetFolder = Client.GetFolderInfo(mailboxInfo.OutboxUri);
                            else if (strOldNm.ToLower().EndsWith(StringTable.StringAt810()))
                                targetFolder = Client.GetFolderInfo(mailboxInfo.JournalUri);
                            else if (OLFldrInfo.ToLower().EndsWith(StringTable.StringAt780()) || OLFldrInfo.ToLower().EndsWith(StringTable.StringAt811()))
                                targetFolder = Client.GetFolderInfo(mailboxInfo.CalendarUri);
                            else if (OLFldrInfo.ToLower().EndsWith(StringTable.StringAt779()) || OLFldrInfo.ToLower().EndsWith(StringTable.StringAt812()))
                                targetFolder = Client.GetFolderInfo(mailboxInfo.ContactsUri);
                            else
                            {
                                //First check the SUB folders for Standard folder names and subfolders and map to them.
                                if (LocationFld.IndexOf(StringTable.StringAt813(), StringComparison.OrdinalIgnoreCase) != -1)//Notes:1
                                {
                                    // Each subfolder branch follows the same four steps. It
                                    // removes the first prefix match, blanks the remaining
                                    // occurrences of a marker with StringTable.aj(), turns
                                    // StringTable.aO() into StringAt540 to build a path, and then
                                    // finds or creates that path under the matching well-known
                                    // folder.
                                    int index1 = LocationFld.IndexOf(StringTable.StringAt814(), StringComparison.OrdinalIgnoreCase);
                                    if (index1 != -1)
                                    {
                                        // Remove drops a fixed six characters from the match. For
                                        // a 20-character LocationFld with the match at index 4,
                                        // characters 0–3 and 10–19 remain. Fewer than six
                                        // characters after the match makes Remove throw, and the
                                        // surrounding catch leaves targetFolder unresolved.
                                        LocationFld = LocationFld.Remove(index1, 6);
                                    }
                                    LocationFld = LocationFld.Replace(StringTable.StringAt814(), StringTable.aj());
                                    // FinalLocation is the relative path under NotesUri.
                                    // Subfolders are created below the well-known folder rather
                                    // than under the mailbox root.
                                    string FinalLocation = LocationFld.Replace(StringTable.aO(), StringTable.StringAt540());
                                    // Find-or-create: FolderExists sets targetFolder to null when
                                    // the folder is missing, and only then is the folder created.
                                    // Running this again therefore reuses the existing folder
                                    // instead of making a duplicate.
                                    Client.FolderExists(mailboxInfo.NotesUri, FinalLocation, out targetFolder);
                                    if (targetFolder == null)
                                        targetFolder = Client.CreateFolder(mailboxInfo.NotesUri, FinalLocation);
                                }
                                else if (LocationFld.IndexOf(StringTable.StringAt815(), StringComparison.OrdinalIgnoreCase) != -1)//Tasks:2
                                {
                                    // Same steps as the notes branch, but the path is found or
                                    // created under TasksUri, again dropping six characters at the
                                    // first match.
                                    int index1 = LocationFld.IndexOf(StringTable.StringAt816(), StringComparison.OrdinalIgnoreCase);
                                    if (index1 != -1)
                                    {
                                        LocationFld = LocationFld.Remove(index1, 6);
                                    }
                                    LocationFld = LocationFld.Replace(StringTable.StringAt816(), StringTable.aj());
                                    string FinalLocation = LocationFld.Replace(StringTable.aO(), StringTable.StringAt540());
                                    Client.FolderExists(mailboxInfo.TasksUri, FinalLocation, out targetFolder);
                                    if (targetFolder == null)
                                        targetFolder = Client.CreateFolder(mailboxInfo.TasksUri, FinalLocation);
                                }
                                else if (LocationFld.IndexOf(StringTable.StringAt817(), StringComparison.OrdinalIgnoreCase) != -1 || LocationFld.IndexOf(INBOX + StringTable.aO(), StringComparison.OrdinalIgnoreCase) != -1)//Inbox:3
                                {
                                    // Two prefixes are stripped in turn. First the INBOX label
                                    // plus the one character after it goes, which is INBOX.Length
                                    // + 1 characters, then six characters at the StringAt817
                                    // match. The marker blanked afterwards is StringAt818, not the
                                    // prefix that was searched.
                                    int index1 = LocationFld.IndexOf(INBOX + StringTable.aO(), StringComparison.OrdinalIgnoreCase);
                                    if (index1 != -1)
                                    {
                                        LocationFld = LocationFld.Remove(index1, INBOX.Length + 1);
                                    }
                                    index1 = LocationFld.IndexOf(StringTable.StringAt817(), StringComparison.OrdinalIgnoreCase);
                                    if (index1 != -1)
                                    {
                                        LocationFld = LocationFld.Remove(index1, 6);
                                    }
                                    LocationFld = LocationFld.Replace(StringTable.StringAt818(), StringTable.aj());
                                    string FinalLocation = LocationFld.Replace(StringTable.aO(), StringTable.StringAt540());
                                    Client.FolderExists(mailboxInfo.InboxUri, FinalLocation, out targetFolder);
                                    if (targetFolder == null)
                                        targetFolder = Client.CreateFolder(mailboxInfo.InboxUri, FinalLocation);
                                }
                                else if (LocationFld.IndexOf(StringTable.StringAt819(), StringComparison.OrdinalIgnoreCase) != -1 || LocationFld.IndexOf(Deleted_Items + StringTable.aO(), StringComparison.OrdinalIgnoreCase) != -1)//Deleted Items:4
                                {
                                    int index1 = LocationFld.IndexOf(Deleted_Items + StringTable.aO(), StringComparison.OrdinalIgnoreCase);
                                    if (index1 != -1)
                                    {
                                        LocationFld = LocationFld.Remove(index1, Deleted_Items.Length + 1);
                                    }
                                    index1 = LocationFld.IndexOf(StringTable.StringAt819(), StringComparison.OrdinalIgnoreCase);
                                    if (index1 != -1)
                                    {
                                        // This branch drops 14 characters at the StringAt819
                                        // match, after the Deleted_Items label and one more
                                        // character were removed above.
                                        LocationFld = LocationFld.Remove(index1, 14);
                                    }
                                    LocationFld = LocationFld.Replace(StringTable.StringAt820(), StringTable.aj());
                                    string FinalLocation = LocationFld.Replace(StringTable.aO(), StringTable.StringAt540());
                                    Client.FolderExists(mailboxInfo.DeletedItemsUri, FinalLocation, out targetFolder);
                                    if (targetFolder == null)
                                        targetFolder = Client.CreateFolder(mailboxInfo.DeletedItemsUri, FinalLocation);
                                }
                                else if (LocationFld.IndexOf(StringTable.StringAt821(), StringComparison.OrdinalIgnoreCase) != -1 || LocationFld.IndexOf(Drafts + StringTable.aO(), StringComparison.OrdinalIgnoreCase) != -1)//Drafts:5
                                {
                                    int index1 = LocationFld.IndexOf(Drafts + StringTable.aO(), StringComparison.OrdinalIgnoreCase);
                                    if (index1 != -1)
                                    {
                                        LocationFld = LocationFld.Remove(index1, Drafts.Length + 1);
                                    }
                                    index1 = LocationFld.IndexOf(StringTable.StringAt821(), StringComparison.OrdinalIgnoreCase);
                                    if (index1 != -1)
                                    {
                                        LocationFld = LocationFld.Remove(index1, 7);
                                    }
                                    LocationFld = LocationFld.Replace(StringTable.StringAt822(), StringTable.aj());
                                    string FinalLocation = LocationFld.Replace(StringTable.aO(), StringTable.StringAt540());
                                    Client.FolderExists(mailboxInfo.DraftsUri, FinalLocation, out targetFolder);
                                    if (targetFolder == null)
                                        targetFolder = Client.CreateFolder(mailboxInfo.DraftsUri, FinalLocation);
                                }
                                else if (LocationFld.IndexOf(StringTable.StringAt823(), StringComparison.OrdinalIgnoreCase) != -1 || LocationFld.IndexOf(StringTable.StringAt824(), StringComparison.OrdinalIgnoreCase) != -1 || LocationFld.IndexOf(Sent_Items + StringTable.aO(), StringComparison.OrdinalIgnoreCase) != -1)//Sent_Items:6
                                {
                                    // Three prefixes can mark sent items. Each is removed at its
                                    // first match: the Sent_Items label plus one character, then
                                    // 11 characters at StringAt823, then 5 characters at
                                    // StringAt824.
                                    int index1 = LocationFld.IndexOf(Sent_Items + StringTable.aO(), StringComparison.OrdinalIgnoreCase);
                                    if (index1 != -1)
                                    {
                                        LocationFld = LocationFld.Remove(index1, Sent_Items.Length + 1);
                                    }
                                    index1 = LocationFld.IndexOf(StringTable.StringAt823(), StringComparison.OrdinalIgnoreCase);
                                    if (index1 != -1)
                                    {
                                        LocationFld = LocationFld.Remove(index1, 11);
                                    }
                                    index1 = LocationFld.IndexOf(StringTable.StringAt824(), StringComparison.OrdinalIgnoreCase);
                                    if (index1 != -1)
                                    {
                                        LocationFld = LocationFld.Remove(index1, 5);
                                    }
                                    LocationFld = LocationFld.Replace(StringTable.StringAt825(), StringTable.aj());
                                    string FinalLocation = LocationFld.Replace(StringTable.aO(), StringTable.StringAt540());
                                    Client.FolderExists(mailboxInfo.SentItemsUri, FinalLocation, out targetFolder);
                                    if (targetFolder == null)
                                        targetFolder = Client.CreateFolder(mailboxInfo.SentItemsUri, FinalLocation);
                                }
                                else if (LocationFld.IndexOf(StringTable.StringAt826(), StringComparison.OrdinalIgnoreCase) != -1)//Outbox:7
                                {
                                    // Outbox, Journal and the StringAt830 branch each have a
                                    // single prefix. They remove 7, 8 and 12 characters at its
                                    // match, and the matched text is also what gets searched for.
                                    int index1 = LocationFld.IndexOf(StringTable.StringAt826(), StringComparison.OrdinalIgnoreCase);
                                    if (index1 != -1)
                                    {
                                        LocationFld = LocationFld.Remove(index1, 7);
                                    }
                                    LocationFld = LocationFld.Replace(StringTable.StringAt827(), StringTable.aj());
                                    string FinalLocation = LocationFld.Replace(StringTable.aO(), StringTable.StringAt540());
                                    Client.FolderExists(mailboxInfo.OutboxUri, FinalLocation, out targetFolder);
                                    if (targetFolder == null)
                                        targetFolder = Client.CreateFolder(mailboxInfo.OutboxUri, FinalLocation);
                                }
                                else if (LocationFld.IndexOf(StringTable.StringAt828(), StringComparison.OrdinalIgnoreCase) != -1)//Journal:8
                                {
                                    int index1 = LocationFld.IndexOf(StringTable.StringAt828(), StringComparison.OrdinalIgnoreCase);
                                    if (index1 != -1)
                                    {
                                        LocationFld = LocationFld.Remove(index1, 8);
                                    }
                                    LocationFld = LocationFld.Replace(StringTable.StringAt829(), StringTable.aj());
                                    string FinalLocation = LocationFld.Replace(StringTable.aO(), StringTable.StringAt540());
                                    Client.FolderExists(mailboxInfo.JournalUri, FinalLocation, out targetFolder);
                                    if (targetFolder == null)
                                        targetFolder = Client.CreateFolder(mailboxInfo.JournalUri, FinalLocation);
                                }
                                else if (LocationFld.IndexOf(StringTable.StringAt830(), StringComparison.OrdinalIgnoreCase) != -1)//Junk:9
                                {
                                    int index1 = LocationFld.IndexOf(StringTable.StringAt830(), StringComparison.OrdinalIgnoreCase);
                                    if (index1 != -1)
                                    {
                                        LocationFld = LocationFld.Remove(index1, 12);
                                    }
                                    LocationFld = LocationFld.Replace(StringTable.StringAt831(), StringTable.aj());
                                    string FinalLocation = LocationFld.Replace(StringTable.aO(), StringTable.StringAt540());
                                    Client.FolderExists(mailboxInfo.JunkeMailsUri, FinalLocation, out targetFolder);
                                    if (targetFolder == null)
                                        targetFolder = Client.CreateFolder(mailboxInfo.JunkeMailsUri, FinalLocation);
                                }
                                else if (LocationFld.IndexOf(StringTable.StringAt832(), StringComparison.OrdinalIgnoreCase) != -1 || LocationFld.IndexOf(Junk + StringTable.aO(), StringComparison.OrdinalIgnoreCase) != -1)//Calendar:10
                                {
                                    // This branch removes the label held in Junk plus one
                                    // character and nine characters at StringAt832. It then finds
                                    // or creates the folder under CalendarUri as an
                                    // Appointment-type folder.
                                    int index1 = LocationFld.IndexOf(Junk + StringTable.aO(), StringComparison.OrdinalIgnoreCase);
                                    if (index1 != -1)
                                    {
                                        LocationFld = LocationFld.Remove(index1, Junk.Length + 1);
                                    }
                                    index1 = LocationFld.IndexOf(StringTable.StringAt832(), StringComparison.OrdinalIgnoreCase);
                                    if (index1 != -1)
                                    {
                                        LocationFld = LocationFld.Remove(index1, 9);
                                    }
                                    LocationFld = LocationFld.Replace(StringTable.StringAt833(), StringTable.aj());
                                    string FinalLocation = LocationFld.Replace(StringTable.aO(), StringTable.StringAt540());
                                    Client.FolderExists(mailboxInfo.CalendarUri, FinalLocation, out targetFolder);
                                    if (targetFolder == null)
                                    {
                                        // Typed folder creation runs with slash separators off and
                                        // switches them back on right after. If CreateFolder
                                        // throws, the flag stays false until the next call sets it
                                        // to true again after connecting.
                                        Client.UseSlashAsFolderSeparator = false;
                                        targetFolder = Client.CreateFolder(mailboxInfo.CalendarUri, FinalLocation, Aspose.Email.Clients.Exchange.ExchangeFolderType.Appointment);
                                        Client.UseSlashAsFolderSeparator = true;
                                    }
                                }
                                else if (LocationFld.IndexOf(StringTable.StringAt834(), StringComparison.OrdinalIgnoreCase) != -1 || LocationFld.IndexOf(CONTACTS + StringTable.aO(), StringComparison.OrdinalIgnoreCase) != -1)//Contacts:11
                                {
                                    // The contacts branch strips the CONTACTS label plus one
                                    // character and nine characters at StringAt834. A missing
                                    // folder is created under ContactsUri as a Contact-type
                                    // folder.
                                    int index1 = LocationFld.IndexOf(CONTACTS + StringTable.aO(), StringComparison.OrdinalIgnoreCase);
                                    if (index1 != -1)
                                    {
                                        LocationFld = LocationFld.Remove(index1, CONTACTS.Length + 1);
                                    }
                                    index1 = LocationFld.IndexOf(StringTable.StringAt834(), StringComparison.OrdinalIgnoreCase);
                                    if (index1 != -1)
                                    {
                                        LocationFld = LocationFld.Remove(index1, 9);
                                    }
                                    LocationFld = LocationFld.Replace(StringTable.StringAt835(), StringTable.aj());
                                    string FinalLocation = LocationFld.Replace(StringTable.aO(), StringTable.StringAt540());
                                    Client.FolderExists(mailboxInfo.ContactsUri, FinalLocation, out targetFolder);
                                    if (targetFolder == null)
                                    {
                                        Client.UseSlashAsFolderSeparator = false;
                                        targetFolder = Client.CreateFolder(mailboxInfo.ContactsUri, FinalLocation, Aspose.Email.Clients.Exchange.ExchangeFolderType.Contact);
                                        Client.UseSlashAsFolderSeparator = true;
                                    }
                                }
                                else
                                {
                                    // No well-known prefix matched, so the folder is found or
                                    // created directly under the mailbox root. IsContact is
                                    // checked before IsCalendar, so a call with both flags set
                                    // gets a Contact folder. Plain folders are created untyped.
                                    if (!IsContact && !IsCalendar)
                                    {
                                        string FinalLocation = LocationFld.Replace(StringTable.aO(), StringTable.StringAt540());
                                        try
                                        {
                                            Client.FolderExists(mailboxInfo.RootUri, FinalLocation, out targetFolder);
                                            if (targetFolder == null)
                                                targetFolder = Client.CreateFolder(mailboxInfo.RootUri, FinalLocation);
                                        }
                                        catch
                                        {
                                            // If the full path fails, the code falls back to a
                                            // single folder named currentFolderName, which may
                                            // already be the preset replacement, at the root. An
                                            // exception here propagates to the merge catch.
                                            Client.FolderExists(mailboxInfo.RootUri, currentFolderName, out targetFolder);
                                            if (targetFolder == null)
                                                targetFolder = Client.CreateFolder(mailboxInfo.RootUri, currentFolderName);
                                        }
                                    }
                                    else
                                    {
                                        if (IsContact)
                                        {
                                            string FinalLocation = LocationFld.Replace(StringTable.aO(), StringTable.StringAt540());
                                            try
                                            {
                                                Client.FolderExists(mailboxInfo.RootUri, FinalLocation, out targetFolder);
                                                if (targetFolder == null)
                                                {
                                                    Client.UseSlashAsFolderSeparator = false;
                                                    targetFolder = Client.CreateFolder(mailboxInfo.RootUri, FinalLocation, Aspose.Email.Clients.Exchange.ExchangeFolderType.Contact);
                                                    Client.UseSlashAsFolderSeparator = true;
                                                }
                                            }
                                            catch
                                            {
                                                Client.FolderExists(mailboxInfo.RootUri, currentFolderName, out targetFolder);
                                                if (targetFolder == null)
                                                {
                                                    Client.UseSlashAsFolderSeparator = false;
                                                    targetFolder = Client.CreateFolder(mailboxInfo.RootUri, currentFolderName, Aspose.Email.Clients.Exchange.ExchangeFolderType.Contact);
                                                    Client.UseSlashAsFolderSeparator = true;
                                                }
                                            }
                                        }
                                        else if (IsCalendar)
                                        {
                                            string FinalLocation = LocationFld.Replace(StringTable.aO(), StringTable.StringAt540());
                                            try
                                            {
                                                Client.FolderExists(mailboxInfo.RootUri, FinalLocation, out targetFolder);
                                                if (targetFolder == null)
                                                {
                                                    Client.UseSlashAsFolderSeparator = false;
                                                    targetFolder = Client.CreateFolder(mailboxInfo.RootUri, FinalLocation, Aspose.Email.Clients.Exchange.ExchangeFolderType.Appointment);
                                                    Client.UseSlashAsFolderSeparator = true;
                                                }
                                            }
                                            catch
                                            {
                                                Client.FolderExists(mailboxInfo.RootUri, currentFolderName, out targetFolder);
                                                if (targetFolder == null)
                                                {
                                                    Client.UseSlashAsFolderSeparator = false;
                                                    targetFolder = Client.CreateFolder(mailboxInfo.RootUri, currentFolderName, Aspose.Email.Clients.Exchange.ExchangeFolderType.Appointment);
                                                    Client.UseSlashAsFolderSeparator = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // With sanitizing on, OLFldrInfo is split at backslashes. Each segment is
                        // cleaned and renamed by PresetFolderName, and the segments are joined
                        // with StringTable.aO(). The result replaces whatever LocationFld got from
                        // fullFldrInfo above. With sanitizing off, that earlier value is used
                        // unchanged.
                        if (sanitizeNamesCheck.Checked)
                        {
                            int start1 = 0;
                            int count = 0;
                            string FinalTokens = string.Empty;
                            if (start1 != -1)
                            {
                                while (start1 != -1)
                                {
                                    // OLFldrInfo is a by-value parameter, so cutting consumed
                                    // segments off its front changes only the local copy.
                                    start1 = OLFldrInfo.IndexOf('\\');
                                    if (start1 != -1)
                                    {
                                        string TMP = OLFldrInfo.Substring(0, start1);
                                        // Only segments longer than five characters are checked.
                                        // When their last five characters equal StringAt836, every
                                        // occurrence of that text in the segment is blanked, not
                                        // only the trailing one.
                                        if (TMP.Length > 5)
                                        {
                                            string TMPstr = TMP.Substring(TMP.Length - 5, 5);
                                            if (TMPstr == StringTable.StringAt836())
                                                TMP = TMP.Replace(StringTable.StringAt836(), StringTable.aj());
                                        }
                                        string OldTokns = string.Empty;
                                        if (sanitizeNamesCheck.Checked)
                                        {
                                            OldTokns = PresetFolderName(ref TMP);
                                        }
                                        string TMPOld = TMP;
                                        if (OldTokns.Length > 0)
                                            TMP = OldTokns;

                                        // With the merge box checked, the first segment becomes
                                        // empty. Because FinalTokens is still empty when the
                                        // second segment arrives, no leading separator is added.
                                        // For "A\B\C" the result is "B", aO(), "C" rather than
                                        // "A", aO(), "B", aO(), "C".
                                        if (count == 0)
                                        {
                                            if (MergeIntoSingleFolderCheckBox.Checked)
                                            {
                                                TMP = string.Empty;
                                            }
                                        }
                                        if (FinalTokens.Length == 0)
                                        {
                                            FinalTokens += TMP;
                                        }
                                        else
                                            FinalTokens = FinalTokens + StringTable.aO() + TMP;
                                        // This removes the segment and its backslash. The loop
                                        // then searches the shorter string again, and count tells
                                        // the first segment apart from the rest.
                                        OLFldrInfo = OLFldrInfo.Remove(0, start1 + 1);
                                    }
                                    else
                                    {
                                        string OldTokns = string.Empty;
                                        if (sanitizeNamesCheck.Checked)
                                        {
                                            // The last segment, the one with no backslash after
                                            // it, is renamed and appended the same way, and then
                                            // the loop ends.
                                            OldTokns = PresetFolderName(ref OLFldrInfo);
                                        }
                                        string OldStrOLFldrInfo = OLFldrInfo;
                                        if (OldTokns.Length > 0)
                                            OLFldrInfo = OldTokns;
                                        if (FinalTokens.Length == 0)
                                        {
                                            FinalTokens += OLFldrInfo;
                                        }
                                        else
                                            FinalTokens = FinalTokens + StringTable.aO() + OLFldrInfo;
                                        break;
                                    }
                                    count++;
                                }
                            }
                            LocationFld = FinalTokens;
                        }
                        // The final path is CurrentTargetName, StringAt540, then the location with
                        // aO() turned into StringAt540. Contacts are looked up under ContactsUri,
                        // calendars under CalendarUri, and everything else under RootUri.
                        if (IsContact)
                        {
                            string loc = LocationFld.Replace(StringTable.aO(), StringTable.StringAt540());
                            string Finalloc = CurrentTargetName + StringTable.StringAt540() + loc;
                            // For contacts and calendars the folder is only looked up, never
                            // created. A missing folder leaves targetFolder null, and the caller
                            // gets that null.
                            Client.UseSlashAsFolderSeparator = false;
                            Client.FolderExists(mailboxInfo.ContactsUri, Finalloc, out targetFolder);
                            Client.UseSlashAsFolderSeparator = true;
                        }
                        else if (IsCalendar)
                        {
                            string loc = LocationFld.Replace(StringTable.aO(), StringTable.StringAt540());
                            string Finalloc = CurrentTargetName + StringTable.StringAt540() + loc;
                            Client.UseSlashAsFolderSeparator = false;
                            Client.FolderExists(mailboxInfo.CalendarUri, Finalloc, out targetFolder);
                            Client.UseSlashAsFolderSeparator = true;
                        }
                        else
                        {
                            // Only this non-contact, non-calendar case creates the folder when it
                            // is missing, and it does so with slash separators still on.
                            string loc = LocationFld.Replace(StringTable.aO(), StringTable.StringAt540());
                            string Finalloc = CurrentTargetName + StringTable.StringAt540() + loc;
                            Client.FolderExists(mailboxInfo.RootUri, Finalloc, out targetFolder);
                            if (targetFolder == null)
                            {
                                targetFolder = Client.CreateFolder(mailboxInfo.RootUri, Finalloc);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

            }
            catch
            { }
        }

        /// <summary>
        /// Writes each attachment of the message into a folder made from desktopOutputPath, pstpath
        /// and the cleaned fname. Failures are swallowed per attachment, so one bad attachment does
        /// not stop the rest. attachmentsSaved is set only when at least one file is actually
        /// written.
        /// </summary>
        private void SaveAttachments(Aspose.Email.Mapi.MapiMessage NotesMsgSrc, string fname, string pstpath)
        {
            try
            {
                try
                {
                    // An empty fname is left as it is, and trimming happens only for non-empty
                    // names. Each character that is invalid in a Windows file name, plus tab and
                    // newline, becomes an underscore, so "a:b?c" becomes "a_b_c". A null fname
                    // throws here and the catch keeps it null, which string concatenation below
                    // treats as empty.
                    if (fname.Length > 0)
                    {
                        fname = fname.Trim();
                        fname = fname.Replace(':', '_');
                        fname = fname.Replace('*', '_');
                        fname = fname.Replace('?', '_');
                        fname = fname.Replace('>', '_');
                        fname = fname.Replace('<', '_');
                        fname = fname.Replace('|', '_');
                        fname = fname.Replace('\"', '_');
                        fname = fname.Replace('\\', '_');
                        fname = fname.Replace('/', '_');
                        fname = fname.Replace('\t', '_');
                        fname = fname.Replace('\n', '_');
                    }
                }
                catch
                {
                }

                string strAttachDIr = string.Empty;
                foreach (Aspose.Email.Mapi.MapiAttachment atch in NotesMsgSrc.Attachments)
                {
                    try
                    {
                        string fName = string.Empty;
                        // The file name comes from LongFileName, then DisplayName, then FileName.
                        // The first non-null one is used. If all three are null the name stays
                        // empty.
                        if (atch.LongFileName != null)
                            fName = atch.LongFileName;
                        else if (atch.DisplayName != null)
                            fName = atch.DisplayName;
                        else if (atch.FileName != null)
                            fName = atch.FileName;

                        string DirAttach = desktopOutputPath + StringTable.aO() + pstpath + StringTable.StringAt772() + fname;
                        try
                        {
                            // If the per-message folder cannot be created, for example because the
                            // path is too long, the attachment goes into a shared StringAt837
                            // folder under pstpath instead. If that fails too, the per-attachment
                            // catch skips this attachment.
                            if (!Directory.Exists(DirAttach))
                                Directory.CreateDirectory(DirAttach);
                        }
                        catch//For names greater than directory size(256 allowed)
                        {
                            DirAttach = desktopOutputPath + StringTable.aO() + pstpath + StringTable.aO() + StringTable.StringAt837();
                            if (!Directory.Exists(DirAttach))
                                Directory.CreateDirectory(DirAttach);
                        }

                        //Create a file for storing file in FileSystem
                        string saveAttchnte = DirAttach + StringTable.aO() + Path.GetFileName(fName);
                        // Path.GetFileName already strips any directory part of the attachment
                        // name. In addition, the save path is skipped unless its full path starts
                        // with the attachment folder plus a trailing separator. The separator
                        // keeps "C:\out\ab\x" from passing for the folder "C:\out\a". The
                        // comparison ignores case.
                        string attachDirFull = Path.GetFullPath(DirAttach).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                        if (!Path.GetFullPath(saveAttchnte).StartsWith(attachDirFull, StringComparison.OrdinalIgnoreCase))
                            continue;
                        // Existing files are never overwritten. When two attachments share a name,
                        // only the first is saved.
                        if (!File.Exists(saveAttchnte))
                        {
                            atch.Save(saveAttchnte);
                            attachmentsSaved = true;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Lists the labels of the Gmail user given by label and returns the id of the first whose
        /// name equals labelName, ignoring case. id is changed only on a match. On no match, or
        /// when the list request throws, it keeps its value and the method returns false.
        /// </summary>
        private bool TryFindLabelId(Google.Apis.Gmail.v1.GmailService srv, string label, string labelName, ref string id)
        {
            bool rslt = false;
            try
            {
                var request1 = srv.Users.Labels.List(label);

                Google.Apis.Gmail.v1.Data.ListLabelsResponse lsts = request1.Execute();

                for (int z = 0; z < lsts.Labels.Count; z++)
                {
                    try
                    {
                        // A label whose Name is null throws inside ToLower. The inner catch skips
                        // that label and the search goes on with the next one.
                        if (lsts.Labels[z].Name.ToLower() == labelName.ToLower())
                        {
                            id = lsts.Labels[z].Id;
                            rslt = true;
                            break;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {

            }
            return rslt;
        }

        /// <summary>
        /// Starts AcquireAdminTargetTokenAsync on the thread pool and waits for it. The method
        /// returns true only when the task's result is 0, and any exception makes it return false.
        /// </summary>
        public bool RefreshAdminTargetToken()
        {
            try
            {
                // The shared flag is reset to 0 before the task starts, so the polling below waits
                // for a change made by this call.
                MainWindow.Constants.iAsyncThreadRet = 0;
                var t3 = Task.Run(() => AcquireAdminTargetTokenAsync());
                int z1 = 0;
                // Polling stops once the flag leaves 0, or after 50 checks of 100 ms, about five
                // seconds. t3.Result then blocks until the task itself completes, however long
                // that takes.
                while (MainWindow.Constants.iAsyncThreadRet == 0)
                {
                    if (z1 >= 50)
                        break;
                    z1++;
                    System.Threading.Thread.Sleep(100);
                }
                // AcquireAdminTargetTokenAsync returns 0 on success and 1 on failure.
                if (t3.Result == 0)
                {
                    return true;
                }
                else
                    return false;

            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Builds a new public client application on each call, replacing
        /// Constants.clientApplicationTarget. It then takes a token silently for the first cached
        /// account with a forced refresh and stores it in Constants.resultTarget. Other methods
        /// read that shared result afterwards.
        /// </summary>
        public async Task<int> AcquireTargetTokenSilentAsync()
        {
            try
            {
                //Your client Id
                string ClientId = StringTable.hj();
                //The URI that the AAD will redirect to once the user has successfully authenticated
                //The app must also be registered in AAD to listen for the result at above uri
                string RedirectURI = StringTable.ii();
                string[] Scopes = { StringTable.StringAt808() };
                string Authority = StringTable.IE();

                //Create the public client application for auth
                MainWindow.Constants.clientApplicationTarget = Microsoft.Identity.Client.PublicClientApplicationBuilder
                  .Create(ClientId)
                  .WithAuthority(Authority)
                  .WithRedirectUri(RedirectURI)
                  .Build();

                // Because of ConfigureAwait(false), the code after the second await may run on a
                // thread-pool thread. The static fields are then written from that thread.
                var accounts = await MainWindow.Constants.clientApplicationTarget.GetAccountsAsync();
                MainWindow.Constants.resultTarget = await MainWindow.Constants.clientApplicationTarget.AcquireTokenSilent(Scopes, accounts.FirstOrDefault()).WithForceRefresh(true).ExecuteAsync().ConfigureAwait(false);

                // iAsyncThreadRet is set on success and on failure alike and is returned: 1 on
                // success, -1 on failure. RefreshAdminTargetToken does not run this method.
                MainWindow.Constants.iAsyncThreadRet = 1;
            }
            catch (Exception )
            {
                MainWindow.Constants.iAsyncThreadRet = -1;
            }
            // The return value is the shared flag, so a concurrent writer of iAsyncThreadRet can
            // change what this call returns.
            return MainWindow.Constants.iAsyncThreadRet;
        }

        /// <summary>
        /// Starts a token refresh, points the Graph client at strUserEmailAdd, lists that mailbox's
        /// folders and rebuilds graphClientTarget. It returns true when none of these throw. Any
        /// exception, including one from ListFolders, makes it return false.
        /// </summary>
        public bool RefreshUserTargetToken(string strUserEmailAdd)
        {
            try
            {
                // The refresh is started but not awaited, so the lines below run while it may
                // still be in progress.
                RefreshTargetAccessToken(strUserEmailAdd);
                // ResourceId must be set before ListFolders so that the listing targets this
                // user's mailbox.
                MainWindow.Constants.clientTarget.ResourceId = strUserEmailAdd;

                Aspose.Email.Clients.Graph.FolderInfoCollection folders = MainWindow.Constants.clientTarget.ListFolders();

                // The Graph client is built from resultTarget's current token. If the refresh started
                // above has not finished yet, that token may be the old one.
                MainWindow.Constants.graphClientTarget = StandIn.GraphEndpoint.Client(new AccessTokenCredential(MainWindow.Constants.resultTarget.AccessToken));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Starts GetRefreshAccessTokenAsync on the shared token provider and discards the task.
        /// The catch sees only exceptions thrown before the task is returned. A later failure of
        /// the task is never observed here. strUserEmailAdd is passed in but not read.
        /// </summary>
        private void RefreshTargetAccessToken(string strUserEmailAdd)
        {
            try
            {
                _ = MainWindow.Constants.tokenProviderTarget.GetRefreshAccessTokenAsync();
            }
            catch
            {
            }
        }

    }



}
