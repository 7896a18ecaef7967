/*
 * Finds and creates Microsoft Graph contact folders and calendars in the target mailbox. The
 * mailbox is addressed as Users[id] when the impersonation checkbox is ticked and as Me otherwise.
 * Every Graph call blocks on its task. Failures are formatted to text and appended to the report
 * file, and outside GetContactFolderID a first failure is matched against error markers from
 * StringTable to decide whether to renew a token and retry once. Folder lookups walk paged
 * responses through OdataNextLink until a display name matches, and CreateContactFolder falls back
 * on FindContactFolderOut when creation fails with one particular marker.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Aspose.Email.Mapi;
using Chilkat;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.PeopleService.v1;
using Google.Apis.PeopleService.v1.Data;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.Graph.Models.ODataErrors;
using Microsoft.Identity.Client;
using NReco.PdfGenerator;
using App.Strings;

namespace WelneLix
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Looks up a contact folder by display name, ignoring case. It searches the top-level
        /// contact folders when folderID equals StringTable.RootDir(), and otherwise the child
        /// folders of the folder with ID folderID. It returns the first matching ContactFolder, or
        /// null when no page matches, when paging stops on an error, or when a token renewal fails.
        /// dir is the name searched for; id picks the user only when impersonating, and
        /// strUserEmailAdd is used only to renew the signed-in user's token.
        /// </summary>
        public ContactFolder FindContactFolderOut(string dir, string folderID, string strReportPath, string id, string strUserEmailAdd)
        {
            string folderName = dir;
            // RootDir() serves as the value meaning 'no parent folder'; CreateContactFolder passes
            // it here to search the top level, and both create methods also return it when they
            // give up.
            if (folderID == StringTable.RootDir())
            {
                Microsoft.Graph.Models.ContactFolderCollectionResponse contactFolders = null;
                try
                {
                    if (ImpersonateUsersCheckBox.Checked == true)
                    {
                        // .Result blocks until the request finishes, and a failure reaches the
                        // catch below as an AggregateException that wraps the Graph error.
                        contactFolders = Constants.graphClientTarget.Users[id].ContactFolders.GetAsync(x => x.QueryParameters.Select = Constants.SELECT_CONTACT_FOLDERS).Result;
                    }
                    else
                    {
                        contactFolders = Constants.graphClientTarget.Me.ContactFolders.GetAsync(x => x.QueryParameters.Select = Constants.SELECT_CONTACT_FOLDERS).Result;
                    }
                }
                catch (Exception exRoot)
                {
                    // Constants.ERROR_FORMAT formats the whole exception, including its type and inner
                    // errors, so the substring checks below search that full text and not only
                    // Message.
                    string cRoot = string.Format(Constants.ERROR_FORMAT, exRoot);
                    AppendLineToFile(StringTable.LogLinePrefix() + cRoot + StringTable.StringAt838(), strReportPath);
                    // Seven markers, StringAt839 through StringAt845, qualify a first failure for
                    // a token renewal and one retry. Any other failure leaves contactFolders null,
                    // so the loop below is skipped and the method returns null.
                    if (cRoot.IndexOf(StringTable.StringAt839(), 0) != -1 || cRoot.IndexOf(StringTable.StringAt840(), 0) != -1 || cRoot.IndexOf(StringTable.StringAt841(), 0) != -1 || cRoot.IndexOf(StringTable.StringAt842(), 0) != -1 || cRoot.IndexOf(StringTable.StringAt843(), 0) != -1 || cRoot.IndexOf(StringTable.StringAt844(), 0) != -1 || cRoot.IndexOf(StringTable.StringAt845(), 0) != -1)
                    {
                        if (ImpersonateUsersCheckBox.Checked == true)
                        {
                            if (!RefreshAdminTargetToken())
                            {
                                // Only the StringAt846 text is logged here because the exception
                                // itself was already written to the report above.
                                AppendLineToFile(StringTable.StringAt846(), strReportPath);
                                return null;
                            }
                        }
                        else
                        {
                            // RefreshUserTargetToken is called with the signed-in user's address, while
                            // RefreshAdminTargetToken takes no user; the two modes renew different
                            // tokens, so the branch must follow the same checkbox that chose
                            // Users[id] or Me.
                            if (!RefreshUserTargetToken(strUserEmailAdd) == true)
                            {
                                AppendLineToFile(StringTable.StringAt846(), strReportPath);
                                return null;
                            }
                        }
                        // The single retry repeats the same request with the renewed token. If it
                        // fails too, the error is logged with StringAt847, contactFolders stays
                        // null, and the search ends with null.
                        try
                        {
                            if (ImpersonateUsersCheckBox.Checked == true)
                            {
                                contactFolders = Constants.graphClientTarget.Users[id].ContactFolders.GetAsync(x => x.QueryParameters.Select = Constants.SELECT_CONTACT_FOLDERS).Result;
                            }
                            else
                            {
                                contactFolders = Constants.graphClientTarget.Me.ContactFolders.GetAsync(x => x.QueryParameters.Select = Constants.SELECT_CONTACT_FOLDERS).Result;
                            }

                        }
                        catch (Exception exRoot2)
                        {
                            string cRoot2 = string.Format(Constants.ERROR_FORMAT, exRoot2);
                            AppendLineToFile(StringTable.LogLinePrefix() + cRoot2 + StringTable.StringAt847(), strReportPath);
                        }
                    }
                }
                // contactFolders is null here only when no first request succeeded. Each pass
                // scans one page and then either loads the next page into the same variable or
                // leaves the loop.
                while (contactFolders != null && contactFolders.Value != null)
                {
                    for (int i = 0; i < contactFolders.Value.Count; i++)
                    {
                        foreach (var contactFolder in contactFolders.Value)
                        {
                            // Both sides are lowercased, so 'Contacts' and 'contacts' count as the
                            // same folder. The first match in page order is returned, so a later
                            // folder with the same name is never returned.
                            if (dir.ToLower() == contactFolder.DisplayName.ToLower())
                            {
                                return contactFolder;
                            }
                        }
                    }
                    // A non-empty OdataNextLink means Graph has more folders; WithUrl requests
                    // that exact link instead of rebuilding the query.
                    if (!string.IsNullOrEmpty(contactFolders.OdataNextLink))
                    {
                        try
                        {
                            if (ImpersonateUsersCheckBox.Checked == true)
                            {
                                contactFolders = Constants.graphClientTarget.Users[id].ContactFolders.WithUrl(contactFolders.OdataNextLink).GetAsync().Result;
                            }
                            else
                            {
                                contactFolders = Constants.graphClientTarget.Me.ContactFolders.WithUrl(contactFolders.OdataNextLink).GetAsync().Result;
                            }
                        }
                        catch (Exception exRoot)
                        {
                            string cRoot = string.Format(Constants.ERROR_FORMAT, exRoot);
                            AppendLineToFile(StringTable.LogLinePrefix() + cRoot + StringTable.StringAt848(), strReportPath);
                            // Paging failures are tested against only four of the seven markers,
                            // StringAt842 through StringAt845. An error that would earn a retry on
                            // the first request can therefore end paging here with no retry.
                            if (cRoot.IndexOf(StringTable.StringAt842(), 0) != -1 || cRoot.IndexOf(StringTable.StringAt843(), 0) != -1 || cRoot.IndexOf(StringTable.StringAt845(), 0) != -1 || cRoot.IndexOf(StringTable.StringAt844(), 0) != -1)
                            {
                                if (ImpersonateUsersCheckBox.Checked == true)
                                {
                                    if (!RefreshAdminTargetToken())
                                    {
                                        AppendLineToFile(StringTable.StringAt849(), strReportPath);
                                        // Breaking out of the paging loop leads to the final
                                        // return null, so folders on pages not yet read count as
                                        // not found.
                                        break;
                                    }
                                }
                                else
                                {
                                    if (!RefreshUserTargetToken(strUserEmailAdd) == true)
                                    {
                                        AppendLineToFile(StringTable.StringAt849(), strReportPath);
                                        break;
                                    }
                                }
                                // The retry reads contactFolders.OdataNextLink again; it still
                                // holds the failed page's link, because the assignment that threw
                                // never completed.
                                try
                                {
                                    if (ImpersonateUsersCheckBox.Checked == true)
                                    {
                                        contactFolders = Constants.graphClientTarget.Users[id].ContactFolders.WithUrl(contactFolders.OdataNextLink).GetAsync().Result;
                                    }
                                    else
                                    {
                                        contactFolders = Constants.graphClientTarget.Me.ContactFolders.WithUrl(contactFolders.OdataNextLink).GetAsync().Result;
                                    }
                                }
                                catch (Exception exRoot2)
                                {
                                    string cRoot2 = string.Format(Constants.ERROR_FORMAT, exRoot2);
                                    AppendLineToFile(StringTable.LogLinePrefix() + cRoot2 + StringTable.StringAt848(), strReportPath);
                                    break;
                                }
                            }
                            else
                            {
                                // Any other failure ends paging here; after a successful token
                                // refresh and retry, the loop goes on to scan the retried page.
                                break;
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }


                // Reached when every page was scanned without a match or when paging stopped
                // early; the caller gets null in both cases.
                return null;

            }
            else
            {
                // Only the direct children of folderID are listed, so a folder nested deeper is
                // not searched.
                Microsoft.Graph.Models.ContactFolderCollectionResponse childContactFolders = null;
                try
                {
                    if (ImpersonateUsersCheckBox.Checked == true)
                    {
                        childContactFolders = Constants.graphClientTarget.Users[id].ContactFolders[folderID].ChildFolders.GetAsync(x => x.QueryParameters.Select = Constants.SELECT_CONTACT_FOLDERS).Result;
                    }
                    else
                    {
                        childContactFolders = Constants.graphClientTarget.Me.ContactFolders[folderID].ChildFolders.GetAsync(x => x.QueryParameters.Select = Constants.SELECT_CONTACT_FOLDERS).Result;
                    }
                }
                catch (Exception exChd)
                {
                    string cChd = string.Format(Constants.ERROR_FORMAT, exChd);
                    AppendLineToFile(StringTable.LogLinePrefix() + cChd + StringTable.StringAt838(), strReportPath);
                    // Unlike the root branch, a failure here that matches no marker, or whose
                    // retry fails, returns null at once. The loop below is therefore reached only
                    // after a request succeeded.
                    if (cChd.IndexOf(StringTable.StringAt839(), 0) != -1 || cChd.IndexOf(StringTable.StringAt840(), 0) != -1 || cChd.IndexOf(StringTable.StringAt841(), 0) != -1 || cChd.IndexOf(StringTable.StringAt842(), 0) != -1 || cChd.IndexOf(StringTable.StringAt843(), 0) != -1 || cChd.IndexOf(StringTable.StringAt844(), 0) != -1 || cChd.IndexOf(StringTable.StringAt845(), 0) != -1)
                    {
                        if (ImpersonateUsersCheckBox.Checked == true)
                        {
                            if (!RefreshAdminTargetToken())
                            {
                                // In this branch the two renewal failures log different texts:
                                // StringAt850 for the admin token and StringAt851 for the user
                                // token. The root branch logs StringAt846 for both.
                                AppendLineToFile(StringTable.StringAt850(), strReportPath);
                                return null;
                            }
                        }
                        else
                        {
                            if (!RefreshUserTargetToken(strUserEmailAdd) == true)
                            {
                                AppendLineToFile(StringTable.StringAt851(), strReportPath);
                                return null;
                            }
                        }
                        try
                        {
                            if (ImpersonateUsersCheckBox.Checked == true)
                            {
                                childContactFolders = Constants.graphClientTarget.Users[id].ContactFolders[folderID].ChildFolders.GetAsync(x => x.QueryParameters.Select = Constants.SELECT_CONTACT_FOLDERS).Result;
                            }
                            else
                            {
                                childContactFolders = Constants.graphClientTarget.Me.ContactFolders[folderID].ChildFolders.GetAsync(x => x.QueryParameters.Select = Constants.SELECT_CONTACT_FOLDERS).Result;
                            }

                        }
                        catch (Exception exChd2)
                        {
                            string cChd2 = string.Format(Constants.ERROR_FORMAT, exChd2);
                            AppendLineToFile(StringTable.LogLinePrefix() + cChd2 + StringTable.StringAt847(), strReportPath);
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                // The page walk is the same as in the root branch: scan one page, then follow
                // OdataNextLink or stop.
                while (childContactFolders.Value != null)
                {
                    for (int i = 0; i < childContactFolders.Value.Count; i++)
                    {
                        foreach (var contactFolder in childContactFolders.Value)
                        {
                            if (dir.ToLower() == contactFolder.DisplayName.ToLower())
                            {
                                return contactFolder;
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(childContactFolders.OdataNextLink))
                    {
                        try
                        {
                            if (ImpersonateUsersCheckBox.Checked == true)
                            {
                                childContactFolders = Constants.graphClientTarget.Users[id].ContactFolders[folderID].ChildFolders.WithUrl(childContactFolders.OdataNextLink).GetAsync().Result;
                            }
                            else
                            {
                                childContactFolders = Constants.graphClientTarget.Me.ContactFolders[folderID].ChildFolders.WithUrl(childContactFolders.OdataNextLink).GetAsync().Result;
                            }
                        }
                        catch (Exception exChd)
                        {
                            string cChd = string.Format(Constants.ERROR_FORMAT, exChd);
                            AppendLineToFile(StringTable.LogLinePrefix() + cChd + StringTable.StringAt848(), strReportPath);
                            // As in the root branch, only StringAt842 through StringAt845 allow a
                            // renewal while paging. A failed user-token renewal here logs
                            // StringAt852, not StringAt851.
                            if (cChd.IndexOf(StringTable.StringAt842(), 0) != -1 || cChd.IndexOf(StringTable.StringAt843(), 0) != -1 || cChd.IndexOf(StringTable.StringAt845(), 0) != -1 || cChd.IndexOf(StringTable.StringAt844(), 0) != -1)
                            {
                                if (ImpersonateUsersCheckBox.Checked == true)
                                {
                                    if (!RefreshAdminTargetToken())
                                    {
                                        AppendLineToFile(StringTable.StringAt850(), strReportPath);
                                        break;
                                    }
                                }
                                else
                                {
                                    if (!RefreshUserTargetToken(strUserEmailAdd) == true)
                                    {
                                        AppendLineToFile(StringTable.StringAt852(), strReportPath);
                                        break;
                                    }
                                }
                                try
                                {
                                    if (ImpersonateUsersCheckBox.Checked == true)
                                    {
                                        childContactFolders = Constants.graphClientTarget.Users[id].ContactFolders[folderID].ChildFolders.WithUrl(childContactFolders.OdataNextLink).GetAsync().Result;
                                    }
                                    else
                                    {
                                        childContactFolders = Constants.graphClientTarget.Me.ContactFolders[folderID].ChildFolders.WithUrl(childContactFolders.OdataNextLink).GetAsync().Result;
                                    }
                                }
                                catch (Exception exChd2)
                                {
                                    string cChd2 = string.Format(Constants.ERROR_FORMAT, exChd2);
                                    AppendLineToFile(StringTable.LogLinePrefix() + cChd2 + StringTable.StringAt848(), strReportPath);
                                    break;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                // Null stands both for a search that found nothing and for one cut short by a
                // paging error.
                return null;

            }

        }

        /// <summary>
        /// Returns the ID of the contact folder whose display name equals FolderName exactly, case
        /// included. It searches the top level when RootID is empty and the direct children of
        /// RootID otherwise. It never renews a token or retries. Any exception, including the one a
        /// null RootID causes at the Length check, is logged and String.Empty is returned, the same
        /// value as for a name that is not found.
        /// </summary>
        public String GetContactFolderID(String FolderName, String RootID, String strReportPath, String id)
        {
            try
            {
                Microsoft.Graph.Models.ContactFolderCollectionResponse allFolders = null;
                // Only the empty string selects the top level here; any other value is used as the
                // parent folder's ID.
                if (RootID.Length == 0)
                {
                    if (ImpersonateUsersCheckBox.Checked == true)
                    {
                        // DisplayName is compared below, so the select list must include the name.
                        allFolders = Constants.graphClientTarget.Users[id].ContactFolders.GetAsync(x => x.QueryParameters.Select = Constants.SELECT_CONTACT_FOLDERS).Result;
                    }
                    else
                    {
                        allFolders = Constants.graphClientTarget.Me.ContactFolders.GetAsync(x => x.QueryParameters.Select = Constants.SELECT_CONTACT_FOLDERS).Result;
                    }
                    // Pages are read until a match is found or OdataNextLink is empty. A failed
                    // page request jumps straight to the catch and abandons the search.
                    while (allFolders.Value != null)
                    {
                        for (int i = 0; i < allFolders.Value.Count; i++)
                        {
                            ContactFolder foldersItem = allFolders.Value[i];
                            // == on strings is ordinal and case-sensitive, so 'contacts' does not
                            // find 'Contacts' here, although FindContactFolderOut would find it.
                            if (foldersItem.DisplayName == FolderName)
                            {
                                return foldersItem.Id;
                            }
                        }
                        if (!string.IsNullOrEmpty(allFolders.OdataNextLink))
                        {
                            if (ImpersonateUsersCheckBox.Checked == true)
                            {
                                allFolders = Constants.graphClientTarget.Users[id].ContactFolders.WithUrl(allFolders.OdataNextLink).GetAsync().Result;
                            }
                            else
                            {
                                allFolders = Constants.graphClientTarget.Me.ContactFolders.WithUrl(allFolders.OdataNextLink).GetAsync().Result;
                            }

                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else
                {
                    if (ImpersonateUsersCheckBox.Checked == true)
                    {
                        // Only direct children of RootID are listed, and every page request goes
                        // through the same folder's ChildFolders builder.
                        allFolders = Constants.graphClientTarget.Users[id].ContactFolders[RootID].ChildFolders.GetAsync(x => x.QueryParameters.Select = Constants.SELECT_CONTACT_FOLDERS).Result;
                    }
                    else
                    {
                        allFolders = Constants.graphClientTarget.Me.ContactFolders[RootID].ChildFolders.GetAsync(x => x.QueryParameters.Select = Constants.SELECT_CONTACT_FOLDERS).Result;
                    }
                    while (allFolders.Value != null)
                    {
                        for (int i = 0; i < allFolders.Value.Count; i++)
                        {
                            ContactFolder foldersItem = allFolders.Value[i];
                            if (foldersItem.DisplayName == FolderName)
                            {
                                return foldersItem.Id;
                            }
                        }
                        if (!string.IsNullOrEmpty(allFolders.OdataNextLink))
                        {
                            if (ImpersonateUsersCheckBox.Checked == true)
                            {
                                allFolders = Constants.graphClientTarget.Users[id].ContactFolders[RootID].ChildFolders.WithUrl(allFolders.OdataNextLink).GetAsync().Result;
                            }
                            else
                            {
                                allFolders = Constants.graphClientTarget.Me.ContactFolders[RootID].ChildFolders.WithUrl(allFolders.OdataNextLink).GetAsync().Result;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This path formats the error with StringAt853, not Constants.ERROR_FORMAT. The
                // text is only logged and is never tested for markers.
                string c = string.Format(StringTable.StringAt853(), ex);
                AppendLineToFile(StringTable.LogLinePrefix() + c + StringTable.StringAt854(), strReportPath);
            }

            // The caller gets the same empty string for 'no such folder' and for 'lookup failed'.
            return String.Empty;
        }

        /// <summary>
        /// Creates a top-level contact folder called name in the target mailbox and returns its ID.
        /// If creation fails with the StringAt856 marker in the error text, it looks the name up at
        /// the top level and returns the existing folder's ID instead. On a token-related marker it
        /// renews the token and posts once more. When none of this yields an ID it returns
        /// StringTable.RootDir().
        /// </summary>
        public String CreateContactFolder(String name, String strReportPath, String id, String strUserEmailAdd)
        {
            // The same contactFolder object is posted on the first try and on the retry, so both
            // requests carry the same display name.
            ContactFolder contactFolder = new ContactFolder
            {
                DisplayName = name
            };
            ContactFolder folder = null;
            try
            {
                if (ImpersonateUsersCheckBox.Checked == true)
                {
                    // The configuration lambda only reassigns its own parameter, so no headers or
                    // query options are added. GetAwaiter().GetResult() rethrows the Graph
                    // exception itself, not an AggregateException.
                    folder = Constants.graphClientTarget.Users[id].ContactFolders.PostAsync(contactFolder, x => x = null).GetAwaiter().GetResult();
                }
                else
                {
                    folder = Constants.graphClientTarget.Me.ContactFolders.PostAsync(contactFolder, x => x = null).GetAwaiter().GetResult();
                }
                return folder.Id;
            }
            catch (Exception excreate)
            {
                string ccreate = string.Format(Constants.ERROR_FORMAT, excreate);
                AppendLineToFile(StringTable.LogLinePrefix() + ccreate + StringTable.StringAt855(), strReportPath);
                // StringAt856 is checked before the token markers. An error that carries it never
                // goes to token renewal, even if it also contains one of those markers.
                if (ccreate.IndexOf(StringTable.StringAt856()) != -1)
                {
                    // The lookup searches the top level, where this method creates folders, and
                    // compares names ignoring case. It makes its own token retries. If it finds
                    // nothing, control falls through to the final return of RootDir().
                    ContactFolder folderInner = FindContactFolderOut(name, StringTable.RootDir(), strReportPath, id, strUserEmailAdd);
                    if (folderInner != null)
                    {
                        folder = folderInner;
                        return folder.Id;
                    }
                }
                else
                {
                    // The same seven markers as FindContactFolderOut's first request decide
                    // whether a renewal and one more post are tried. Any other error goes straight
                    // to the RootDir() return.
                    if (ccreate.IndexOf(StringTable.StringAt839(), 0) != -1 || ccreate.IndexOf(StringTable.StringAt840(), 0) != -1 || ccreate.IndexOf(StringTable.StringAt841(), 0) != -1 || ccreate.IndexOf(StringTable.StringAt842(), 0) != -1 || ccreate.IndexOf(StringTable.StringAt843(), 0) != -1 || ccreate.IndexOf(StringTable.StringAt844(), 0) != -1 || ccreate.IndexOf(StringTable.StringAt845(), 0) != -1)
                    {
                        if (ImpersonateUsersCheckBox.Checked == true)
                        {
                            if (!RefreshAdminTargetToken())
                            {
                                AppendLineToFile(StringTable.StringAt857(), strReportPath);
                                // A failed renewal returns RootDir() at once, without a second
                                // post.
                                return StringTable.RootDir();
                            }
                        }
                        else
                        {
                            if (!RefreshUserTargetToken(strUserEmailAdd) == true)
                            {
                                AppendLineToFile(StringTable.StringAt857(), strReportPath);
                                return StringTable.RootDir();
                            }
                        }
                        // If the second post fails, the error is only logged. This path has no
                        // lookup by name, even when the second error carries the StringAt856
                        // marker.
                        try
                        {
                            if (ImpersonateUsersCheckBox.Checked == true)
                            {
                                folder = Constants.graphClientTarget.Users[id].ContactFolders.PostAsync(contactFolder, x => x = null).GetAwaiter().GetResult();
                            }
                            else
                            {
                                folder = Constants.graphClientTarget.Me.ContactFolders.PostAsync(contactFolder, x => x = null).GetAwaiter().GetResult();
                            }
                            if (folder != null)
                            {
                                return folder.Id;
                            }
                        }
                        catch (Exception excreate2)
                        {
                            string ccreate2 = string.Format(Constants.ERROR_FORMAT, excreate2);
                            AppendLineToFile(StringTable.LogLinePrefix() + ccreate2 + StringTable.StringAt858(), strReportPath);
                        }
                    }
                }
            }

            // A RootDir() result means no folder ID was obtained on any path above.
            return StringTable.RootDir();
        }

        /// <summary>
        /// Returns the ID of the calendar that receives items. With MergeIntoSingleFolderCheckBox
        /// ticked it returns the mailbox's default calendar and name is ignored; otherwise it
        /// creates a new calendar called name. On a token-related error it renews the token and
        /// repeats the attempt once. On any remaining failure it returns StringTable.RootDir().
        /// </summary>
        public String CreateCalendarFolder(String name, String strReportPath, String id, String strUserEmailAdd)
        {
            // calendar is built even in merge mode, where it is never sent.
            Microsoft.Graph.Models.Calendar calendar = new Microsoft.Graph.Models.Calendar
            {
                Name = name
            };
            Microsoft.Graph.Models.Calendar folder = null;
            try
            {
                // In merge mode nothing is created, and the ID comes from the single default
                // calendar of the mailbox.
                if (MergeIntoSingleFolderCheckBox.Checked)
                {
                    if (ImpersonateUsersCheckBox.Checked == true)
                    {
                        folder = Constants.graphClientTarget.Users[id].Calendar.GetAsync().GetAwaiter().GetResult();
                    }
                    else
                    {
                        folder = Constants.graphClientTarget.Me.Calendar.GetAsync().GetAwaiter().GetResult();
                    }
                    return folder.Id;
                }
                else
                {
                    // Posting creates a new calendar. Unlike CreateContactFolder, there is no
                    // lookup of an existing calendar by name when this post fails.
                    if (ImpersonateUsersCheckBox.Checked == true)
                    {
                        folder = Constants.graphClientTarget.Users[id].Calendars.PostAsync(calendar, x => x = null).GetAwaiter().GetResult();
                    }
                    else
                    {
                        folder = Constants.graphClientTarget.Me.Calendars.PostAsync(calendar, x => x = null).GetAwaiter().GetResult();
                    }
                    return folder.Id;
                }
            }
            catch (Exception excreate)
            {
                string ccreate = string.Format(Constants.ERROR_FORMAT, excreate);
                AppendLineToFile(StringTable.LogLinePrefix() + ccreate + StringTable.StringAt855(), strReportPath);
                // After the refresh, the retry repeats the first attempt: the default calendar in
                // merge mode, otherwise a new calendar.
                if (ccreate.IndexOf(StringTable.StringAt839(), 0) != -1 || ccreate.IndexOf(StringTable.StringAt840(), 0) != -1 || ccreate.IndexOf(StringTable.StringAt841(), 0) != -1 || ccreate.IndexOf(StringTable.StringAt842(), 0) != -1 || ccreate.IndexOf(StringTable.StringAt843(), 0) != -1 || ccreate.IndexOf(StringTable.StringAt844(), 0) != -1 || ccreate.IndexOf(StringTable.StringAt845(), 0) != -1)
                {
                    // A failed renewal logs StringAt859 and returns RootDir() without a retry.
                    if (ImpersonateUsersCheckBox.Checked == true)
                    {
                        if (!RefreshAdminTargetToken())
                        {
                            AppendLineToFile(StringTable.StringAt859(), strReportPath);
                            return StringTable.RootDir();
                        }
                    }
                    else
                    {
                        if (!RefreshUserTargetToken(strUserEmailAdd) == true)
                        {
                            AppendLineToFile(StringTable.StringAt859(), strReportPath);
                            return StringTable.RootDir();
                        }
                    }
                    try
                    {
                        if (MergeIntoSingleFolderCheckBox.Checked)
                        {
                            if (ImpersonateUsersCheckBox.Checked == true)
                            {
                                folder = Constants.graphClientTarget.Users[id].Calendar.GetAsync().GetAwaiter().GetResult();
                            }
                            else
                            {
                                folder = Constants.graphClientTarget.Me.Calendar.GetAsync().GetAwaiter().GetResult();
                            }
                        }
                        else if (ImpersonateUsersCheckBox.Checked == true)
                        {
                            folder = Constants.graphClientTarget.Users[id].Calendars.PostAsync(calendar, x => x = null).GetAwaiter().GetResult();
                        }
                        else
                        {
                            folder = Constants.graphClientTarget.Me.Calendars.PostAsync(calendar, x => x = null).GetAwaiter().GetResult();
                        }
                        // folder is checked for null on the retry, so a null response falls
                        // through to the RootDir() return instead of throwing.
                        if (folder != null)
                        {
                            return folder.Id;
                        }
                    }
                    catch (Exception excreate2)
                    {
                        string ccreate2 = string.Format(Constants.ERROR_FORMAT, excreate2);
                        AppendLineToFile(StringTable.LogLinePrefix() + ccreate2 + StringTable.StringAt858(), strReportPath);
                    }
                }
            }

            // Reached when the first error matched no marker, or when the retry failed or returned
            // null.
            return StringTable.RootDir();
        }


    }
}
