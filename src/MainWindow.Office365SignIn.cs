/*
 * Connects the form to a target Exchange or Microsoft Graph mailbox before a conversion, and
 * provides a helper for an app-only Graph token and one for candidate mailbox paths.
 * ConnectTargetMailbox picks a route from conversionMode and the two check boxes. The routes are
 * EWS with an interactive OAuth token, EWS with a user name and password, an app-only Graph
 * listing of all tenant users, or a Graph client built from graphAccessTarget. Results go into
 * shared form fields and Constants (Client, mailboxInfo, graphClientTarget, the tenant user
 * lists), which later stages read. A plain connection ends in StartProcessingThread, a mailbox
 * listing ends in ReportProgress(1), and caught failures show a message and call
 * ResetControlState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows.Forms;
using Azure.Core;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.Identity.Client;
using Microsoft.Kiota.Abstractions;
using Microsoft.Win32;
using NReco.PdfGenerator;
using DataTable = System.Data.DataTable;
using Domino;
using Aspose.Email;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Graph;
using Aspose.Email.Clients.Imap;
using Aspose.Words;
using MailBee.ImapMail;
using MailBee.Mime;
using File = System.IO.File;
using Exception = System.Exception;
using Google.Apis.Util.Store;
using Aspose.Email.Storage.Pst;
using MessageBox = System.Windows.Forms.MessageBox;
using App.Strings;

namespace WelneLix
{
    /// <summary>The main window form class contains all methods required for performing various conversion tasks requested by user.</summary>
    public partial class MainWindow : Form
    {
        public delegate void AddNodeHandler(TreeNode treeNodes, string strSource, int iImage, int yImage);

        public delegate void _FillTree();

        private delegate void ToggleHandler(bool enabled);

        private delegate void ProgressChangedHandler(int value);

        private delegate void StatusMessageHandler(int progress);

        private delegate void StatusCodeHandler(int progress);

        private delegate void BringToFrontHandler();

        private delegate void ActionHandler();

        private delegate void AddNodePathDelegate(TreeNode node, string path);

        private delegate void TreeNodeUpdateHandler(TreeNode node, int imageIndex, int selectedImageIndex);

        private delegate void StatusHandler(string text, bool visible);

        private delegate void FolderTextSetter(string text);

        private delegate void ProcessingStartHandler();

        private delegate void MailStartHandler();

        private delegate void ExportStartHandler();

        private delegate void ImportStartHandler();

        private delegate void IndexHandler(int index);

        private delegate void FinishHandler();

        /// <summary>
        /// Bundles an open OLE DB connection with table names and a per-key string-array map.
        /// LayoutKind.Auto lets the runtime order the fields freely, so this struct can't be
        /// marshalled to native code.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct DatabaseSession
        {
            public OleDbConnection Connection;

            public string[] Tables;

            public Dictionary<string, string[]> ColumnMap;
        }

        /// <summary>
        /// The method is async void on the form, so nothing above it can observe its exceptions.
        /// The outer catch turns any exception not handled inside into a generic message and resets
        /// the controls.
        /// </summary>
        private async void ConnectTargetMailbox()
        {
            try
            {
                string message = string.Empty;
                // Modes 23 and 25 need a user name before anything else, and each mode has its own
                // prompt. Trim makes a box holding only spaces count as empty.
                if ((conversionMode == 23 || conversionMode == 25) && userNameBox.Text.Trim() == string.Empty)
                {
                    message = conversionMode == 23 ? StringTable.GetString1590() : StringTable.GetString1589();
                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                    MessageBox.Show(message, MessageBoxTitle, buttons, MessageBoxIcon.Exclamation);
                    ResetControlState();
                    return;
                }
                try
                {
                    if ((conversionMode == 23 || conversionMode == 25) && chxAdvanceSetting.Checked && !ImpersonateUsersCheckBox.Checked)
                    {
                        string userName = userNameBox.Text;
                        if (!userName.Contains(StringTable.GetString1591()))
                        {
                            message = StringTable.GetString1592();
                            MessageBoxButtons buttons = MessageBoxButtons.OK;
                            MessageBox.Show(message, MessageBoxTitle, buttons, MessageBoxIcon.Exclamation);
                            ResetControlState();
                            return;
                        }
                        int atIndex = userName.IndexOf('@');
                        if (atIndex != -1)
                        {
                            ExchangeAccountMatch = userName.Substring(atIndex);
                        }
                    }
                    if (ImpersonateUsersCheckBox.Checked)
                    {
                        ReportProgress(0);
                    }
                    else
                    {
                        ReportStatusMessage(-1);
                    }
                    // Without advanced settings the EWS route below is used. With them, the Graph
                    // branch further down runs instead.
                    if (!chxAdvanceSetting.Checked)
                    {
                        NetworkCredential credentials = null;
                        // Any explicit protocol choice is narrowed to TLS 1.2 only. SystemDefault
                        // (0) is left unchanged, so the operating system keeps choosing.
                        var securityProtocol = (int)ServicePointManager.SecurityProtocol;
                        if (securityProtocol != 0)
                        {
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                        }
                        IPublicClientApplication pca;
                        // Modes 23 and 25 (no password box) get an OAuth token interactively through
                        // a public client. The client is kept in authClient so it outlives this method.
                        if (conversionMode == 23 || conversionMode == 25)
                        {
                            // The third WithAuthority argument turns authority validation on. The
                            // awaited interactive call opens a sign-in window, and execution
                            // resumes here on the UI context afterwards.
                            pca = PublicClientApplicationBuilder.Create(publicClientId).WithRedirectUri(StringTable.GetString1593()).WithAuthority(AzureCloudInstance.AzurePublic, StringTable.StringAt531(), true)
                                .Build();
                            string[] scopes = new string[1] { StringTable.StringAt808() };
                            AuthenticationResult result = await pca.AcquireTokenInteractive(scopes).ExecuteAsync();
                            string accessToken = result.AccessToken;
                            // Only the access-token string is wrapped; this method never refreshes
                            // it.
                            oauthCredential = new OAuthNetworkCredential(accessToken);
                            authClient = pca;
                        }
                        else
                        {
                            // Other modes sign in with the typed name and password, and the domain
                            // part comes from StringTable.
                            credentials = new NetworkCredential(userNameBox.Text, passwordBox.Text, StringTable.aj());
                        }
                        // Candidate EWS endpoints are tried in list order. The first one whose
                        // GetEWSClient call doesn't throw is stored in serviceUrl.
                        List<string> serviceUrls = new List<string>();
                        serviceUrls.Add(StringTable.ag());
                        serviceUrls.Add(StringTable.GetString1594());
                        serviceUrls.Add(StringTable.GetString1595());
                        serviceUrls.Add(StringTable.GetString1596());
                        serviceUrls.Add(StringTable.GetString1597());
                        serviceUrls.Add(StringTable.GetString1598());
                        int urlIndex = 0;
                        // A throwing endpoint is skipped silently and the next index is tried. If
                        // all six throw, the loop ends and Client keeps whatever value it had
                        // before this call.
                        while (urlIndex < serviceUrls.Count)
                        {
                            try
                            {
                                if (conversionMode == 23 || conversionMode == 25)
                                {
                                    Client = EWSClient.GetEWSClient(serviceUrls[urlIndex], oauthCredential);
                                }
                                else
                                {
                                    Client = EWSClient.GetEWSClient(serviceUrls[urlIndex], credentials);
                                }
                                serviceUrl = serviceUrls[urlIndex];
                                break;
                            }
                            catch
                            {
                            }
                            urlIndex++;
                        }
                        Client.UseSlashAsFolderSeparator = true;
                        // Reading the typed user's mailbox info is the first request that needs a
                        // working session. If it throws, the catch after this block reports a
                        // failed sign-in.
                        mailboxInfo = Client.GetMailboxInfo(userNameBox.Text);
                        if (Client == null)
                        {
                            message = StringTable.GetString1599();
                            MessageBoxButtons buttons = MessageBoxButtons.OK;
                            MessageBox.Show(message, MessageBoxTitle, buttons, MessageBoxIcon.Exclamation);
                            ResetControlState();
                            return;
                        }
                        useInfo = mailboxInfo;
                        // Impersonation tries to list every mailbox and hands off through
                        // ReportProgress(1) without starting processing. If listing fails, the
                        // outer catch reports it.
                        if (ImpersonateUsersCheckBox.Checked)
                        {
                            try
                            {
                                // The mailbox list is stored in sourceContacts, and
                                // adminMailboxesListed marks it as filled for the next stage.
                                sourceContacts = Client.GetMailboxes();
                                adminMailboxesListed = true;
                                ReportProgress(1);
                                return;
                            }
                            catch
                            {
                                throw;
                            }
                        }
                        else
                        {
                            // Cleared so that a listing from an earlier impersonated run isn't
                            // taken as current.
                            adminMailboxesListed = false;
                        }
                    }
                    else
                    {
                        // Advanced settings with impersonation in mode 25 list every tenant user
                        // through app-only Graph instead of EWS.
                        if (chxAdvanceSetting.Checked && ImpersonateUsersCheckBox.Checked && conversionMode == 25)
                        {
                            try
                            {
                                // The three lists and the cached tenant ID are emptied first, so a
                                // retry doesn't append to old entries and the lists stay
                                // index-aligned.
                                tenantUserNames.Clear();
                                tenantUserAddresses.Clear();
                                tenantUserIds.Clear();
                                Constants.AdminTenantTargetID = string.Empty;
                                // A per-user key under HKEY_CURRENT_USER, built from a base path,
                                // a separator and the typed user name. It may hold a tenant ID
                                // saved by an earlier run.
                                string strKeyName = StringTable.GetString1600() + StringTable.aO() + userNameBox.Text;
                                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(strKeyName);
                                if (registryKey != null)
                                {
                                    try
                                    {
                                        object value = registryKey.GetValue(StringTable.GetCachedString1118());
                                        if (value != null)
                                        {
                                            // A stored value equal to the StringTable default
                                            // counts as no tenant ID.
                                            if (value.ToString() != StringTable.aj())
                                            {
                                                Constants.AdminTenantTargetID = value.ToString();
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    registryKey.Close();
                                }
                                // tenantClientBuilt is true only when a confidential client can be built from
                                // the cached tenant ID. Otherwise the external helper is run to
                                // obtain one.
                                bool tenantClientBuilt = false;
                                // A malformed authority makes new Uri or Build throw, which counts
                                // as not built. No token is requested at this point.
                                if (Constants.AdminTenantTargetID != string.Empty)
                                {
                                    try
                                    {
                                        string authority = Constants.adminTenantName + Constants.AdminTenantTargetID;
                                        IConfidentialClientApplication client = ConfidentialClientApplicationBuilder.Create(graphAccessTarget.ClientId).WithAuthority(new Uri(authority))
                                            .WithRedirectUri(Constants.redirectUri)
                                            .WithClientSecret(graphAccessTarget.ClientSecret)
                                            .Build();
                                        tenantClientBuilt = true;
                                    }
                                    catch
                                    {
                                        tenantClientBuilt = false;
                                    }
                                }
                                if (!tenantClientBuilt)
                                {
                                    string str2 = StringTable.GetString1601();
                                    string urlBase = StringTable.GetString1602();
                                    string urlDomain = string.Empty;
                                    string domainArgument = tenantDomain;
                                    // When no tenant domain is known or ShowSummaryMessage is set,
                                    // the StringTable fallback domain goes into both the URL and
                                    // the helper argument. Otherwise tenantDomain is used for
                                    // both.
                                    if (tenantDomain == string.Empty || ShowSummaryMessage)
                                    {
                                        urlDomain = StringTable.GetString1603();
                                        domainArgument = urlDomain;
                                    }
                                    else
                                    {
                                        urlDomain = tenantDomain;
                                    }
                                    string url = urlBase + StringTable.GetString1604() + Uri.EscapeDataString(urlDomain) + StringTable.GetString1605() + Uri.EscapeDataString(userNameBox.Text);
                                    try
                                    {
                                        // The helper executable lives in the installation folder.
                                        // Its arguments are a fixed prefix, the URL, the domain
                                        // and the user name, joined by a StringTable separator.
                                        string helperPath = strInstallationPath + StringTable.aO() + StringTable.an();
                                        System.Diagnostics.Process process = new System.Diagnostics.Process();
                                        process.StartInfo.FileName = helperPath;
                                        process.StartInfo.Arguments = StringTable.GetString1606() + StringTable.aP() + url + StringTable.aP() + domainArgument + StringTable.aP() + userNameBox.Text;
                                        process.Start();
                                        // WaitForExit blocks the calling thread, here the UI
                                        // thread, until the helper process ends.
                                        process.WaitForExit();
                                        int exitCode = process.ExitCode;
                                        // Only when the helper exits with code 0 is the registry
                                        // value read again for a tenant ID.
                                        if (exitCode == 0)
                                        {
                                            registryKey = Registry.CurrentUser.OpenSubKey(strKeyName);
                                            if (registryKey != null)
                                            {
                                                try
                                                {
                                                    object value = registryKey.GetValue(StringTable.GetCachedString1118());
                                                    if (value != null && value.ToString() != StringTable.aj())
                                                    {
                                                        Constants.AdminTenantTargetID = value.ToString();
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                registryKey.Close();
                                            }
                                        }
                                        process.Dispose();
                                    }
                                    catch
                                    {
                                    }
                                    // The form is brought forward after the helper run, whether it
                                    // succeeded or not.
                                    BringWindowToFront();
                                }
                                // If no tenant ID was obtained, AdminTenantTargetID is still empty
                                // and the authority is just adminTenantName. Any failure from here
                                // on lands in the catch that shows the tenant message.
                                string tenantAuthority = Constants.adminTenantName + Constants.AdminTenantTargetID;
                                IConfidentialClientApplication adminClient = ConfidentialClientApplicationBuilder.Create(graphAccessTarget.ClientId).WithAuthority(new Uri(tenantAuthority))
                                    .WithRedirectUri(Constants.redirectUri)
                                    .WithClientSecret(graphAccessTarget.ClientSecret)
                                    .Build();
                                // Client-credentials flow: an app-only token for Constants.scopes,
                                // with no user sign-in.
                                AuthenticationResult adminResult = await adminClient.AcquireTokenForClient(Constants.scopes).ExecuteAsync();
                                Constants.graphClientTarget = StandIn.GraphEndpoint.Client(new AccessTokenCredential(adminResult.AccessToken));
                                // Users are read in pages of 100, each awaited so the window stays
                                // responsive. Paging follows OdataNextLink until it is absent or a
                                // page request fails.
                                UserCollectionResponse usrRsps = await Constants.graphClientTarget.Users.GetAsync(delegate (RequestConfiguration<Microsoft.Graph.Users.UsersRequestBuilder.UsersRequestBuilderGetQueryParameters> req)
                                {
                                    req.QueryParameters.Top = 100;
                                });
                                while (usrRsps.Value != null)
                                {
                                    foreach (User current in usrRsps.Value)
                                    {
                                        try
                                        {
                                            // Users without Mail are skipped, and duplicate
                                            // addresses are kept only once. tenantUserNames, tenantUserAddresses and
                                            // tenantUserIds are appended together, so equal indexes
                                            // describe the same user.
                                            if (current.Mail != null && !tenantUserAddresses.Contains(current.Mail))
                                            {
                                                tenantUserNames.Add(((current.DisplayName == null) ? StringTable.aj() : current.DisplayName));
                                                tenantUserAddresses.Add(current.Mail);
                                                tenantUserIds.Add(current.Id);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(usrRsps.OdataNextLink))
                                    {
                                        try
                                        {
                                            usrRsps = await Constants.graphClientTarget.Users.WithUrl(usrRsps.OdataNextLink).GetAsync();
                                        }
                                        catch (Exception)
                                        {
                                            // A failed page request stops paging but keeps the
                                            // users gathered so far, and the flow still reports
                                            // success below.
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                // This is the same hand-off as the EWS impersonation path:
                                // processing is not started here.
                                adminMailboxesListed = true;
                                ReportProgress(1);
                                return;
                            }
                            catch (Exception)
                            {
                                MessageBoxButtons buttons = MessageBoxButtons.OK;
                                MessageBox.Show(StringTable.GetString1607(), MessageBoxTitle, buttons, MessageBoxIcon.Exclamation);
                                ResetControlState();
                                return;
                            }
                        }
                        // Default Graph route: an Aspose Graph client is built from
                        // graphAccessTarget's token provider and tenant ID.
                        Constants.tokenProviderTarget = new GraphTokenProviderTarget(graphAccessTarget);
                        Constants.clientTarget = GraphClient.GetClient(Constants.tokenProviderTarget, graphAccessTarget.TenantId);
                        try
                        {
                            // An empty ResourceId followed by ListFolders acts as the connection
                            // test. Any throw shows the sign-in failure message.
                            Constants.clientTarget.ResourceId = StringTable.aj();
                            FolderInfoCollection folderInfoCollection = Constants.clientTarget.ListFolders();
                            // The Microsoft Graph SDK client reuses the access token held in
                            // Constants.resultTarget.
                            Constants.graphClientTarget = StandIn.GraphEndpoint.Client(new AccessTokenCredential(Constants.resultTarget.AccessToken));
                        }
                        catch
                        {
                            message = StringTable.GetString1599();
                            MessageBoxButtons buttons = MessageBoxButtons.OK;
                            MessageBox.Show(message, MessageBoxTitle, buttons, MessageBoxIcon.Exclamation);
                            ResetControlState();
                            return;
                        }
                    }
                }
                catch
                {
                    // A failure once the client was built (its mailbox can't be read, or the mailboxes
                    // listed) stops the flow as a failed sign-in does.
                    message = StringTable.GetString1599();
                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                    MessageBox.Show(message, MessageBoxTitle, buttons, MessageBoxIcon.Exclamation);
                    ResetControlState();
                    return;
                }
                // Reached only by the plain EWS path and the default Graph path; every other
                // branch returns earlier.
                StartProcessingThread();
            }
            catch (Exception)
            {
                string message = StringTable.StringAt542();
                MessageBoxButtons buttons = MessageBoxButtons.OK;
                MessageBox.Show(message, MessageBoxTitle, buttons, MessageBoxIcon.Exclamation);
                ResetControlState();
            }
        }

        /// <summary>
        /// Builds the same app-only client as the tenant listing, from the cached
        /// AdminTenantTargetID, and stores a new Graph client in Constants.graphClientTarget. It
        /// then sets iAsyncThreadRet to 1 and returns 0. If building or token acquisition throws,
        /// it returns 1 and neither shared value changes.
        /// </summary>
        private async Task<int> AcquireAdminTargetTokenAsync()
        {
            try
            {
                string authority = Constants.adminTenantName + Constants.AdminTenantTargetID;
                IConfidentialClientApplication client = ConfidentialClientApplicationBuilder.Create(graphAccessTarget.ClientId).WithAuthority(new Uri(authority)).WithRedirectUri(Constants.redirectUri)
                    .WithClientSecret(graphAccessTarget.ClientSecret)
                    .Build();
                AuthenticationResult result = await client.AcquireTokenForClient(Constants.scopes).ExecuteAsync();
                Constants.graphClientTarget = StandIn.GraphEndpoint.Client(new AccessTokenCredential(result.AccessToken));
                Constants.iAsyncThreadRet = 1;
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        /// <summary>
        /// Lazily yields up to three mailbox file paths, one for each registry key that is present.
        /// Each path is a prefix, then mailboxName, then a shared suffix, and each key is checked
        /// only when the enumeration reaches it.
        /// </summary>
        private static IEnumerable<string> GetMailboxPaths(string mailboxName)
        {
            if (IsRegistryKeyPresent(StringTable.GetString1582()))
            {
                yield return StringTable.GetString1583() + mailboxName + StringTable.GetString1584();
            }
            if (IsRegistryKeyPresent(StringTable.GetString1585()))
            {
                yield return StringTable.GetString1586() + mailboxName + StringTable.GetString1584();
            }
            // Is64BitProcess is tested first, so a 64-bit process never reads the third key.
            if (!Environment.Is64BitProcess && IsRegistryKeyPresent(StringTable.GetString1587()))
            {
                yield return StringTable.GetString1588() + mailboxName + StringTable.GetString1584();
            }
        }
    }
}
