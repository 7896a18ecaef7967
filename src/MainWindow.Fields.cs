using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using App.Strings;

namespace WelneLix
{
    /// <summary>
    /// The form's own state: every field the code reads that is not a designer control. The
    /// designer's controls are declared at the end of MainWindow.Designer.cs.
    /// </summary>
    public partial class MainWindow : Form
    {
        #region Wizard state

        // Wizard step shown in the wizard tab: 1 welcome, 2 source, 3 scanned tree, 4 options.
        private int currentStep = 1;

        // Index of the target format picked in formatComboBox.
        private int conversionMode;

        // FolderFormat/FileFormat marker set with the format: folder output or single-file output.
        private string selectedFormat = string.Empty;

        // Base name of the outputs; the custom name from the filter tab replaces it.
        private string exportName = StringTable.defMailboxName();

        // Caption of every message box the form shows (the product name, as in the header).
        private string MessageBoxTitle = StringTable.StringAt91();

        // Set by the Stop answer; every conversion loop checks it.
        private bool cancelRequested;

        // Stops the store scans (the Stop button of the scan group); cleared before each scan.
        private bool scanStopRequested;

        // True once the source was scanned into the tree: every checked path is taken as it is.
        private bool IncludeAllFiles;

        // True when single files were picked instead of a folder.
        private bool ignoreFolderFilter;

        // Modes 18 and 19: true once the sync folder was found.
        private bool canRun;

        // Shows the extra closing message after a conversion.
        private bool ShowSummaryMessage;

        // Writes the upload log of the MailBee path.
        private bool b_CreateLog;

        // Set when the installer button started the installer.
        private bool installerLaunched;

        // Arguments passed to the installer.
        private string launchArguments = string.Empty;

        // Format list trimming after the installer (ResetOptions).
        private bool is32BitOS = !Environment.Is64BitOperatingSystem;
        private bool isFullVersion;

        // The conversion thread of the file modes and the login modes.
        private Thread workerThread;

        // The thread scanning the labels of a selected tree node.
        private Thread processingThread;

        #endregion

        #region Source and tree

        // Source folder picked on step 2.
        private string strSourceDirectory = string.Empty;

        // Source of the current run, kept for the reports.
        private string inputFilePath = string.Empty;

        // Path of the node selected in the tree.
        private string selectedNodePath = string.Empty;

        // Source file of the item being converted.
        private string CurrentSourcePath = string.Empty;

        // Files picked with the files dialog.
        private List<string> sourcePaths = new List<string>();

        // Checked store paths and their tree nodes, index-aligned.
        private List<string> srcMboxFiles = new List<string>();
        private List<TreeNode> srchItemDB = new List<TreeNode>();
        private List<string> ListSelectedPath = new List<string>();

        // Top folder names under the source folder (one per user for the mapping).
        private List<string> FolderNames = new List<string>();

        // Root of the scanned tree (the machine name), the last node added, and the nodes whose
        // label scan did not finish.
        private TreeNode rootNode;
        private TreeNode lastAddedNode;
        private List<TreeNode> scanningNodes = new List<TreeNode>();

        // Container rows read from a store by ConnectDB.
        private List<StoreDBContainersTable> containerTables = new List<StoreDBContainersTable>();

        // Counters shown in the progress texts.
        private int processedFileCount;
        private int progressCount;
        private int exportedCount;

        // Path of the current source file below the source folder, and its names.
        private string RelativeFolderPath = string.Empty;
        private string CurrentFileName = string.Empty;
        private string currentFolderName = string.Empty;
        private string CurrentTargetName = string.Empty;

        #endregion

        #region Output

        // Folder of the log and the reports (ends with a separator).
        private string OutputDirectory = AppDomain.CurrentDomain.BaseDirectory;

        // Folder of the program: installer, templates, token store.
        private string strInstallationPath = Application.StartupPath;

        // Base folder of the calendar attachment files (a Temp folder below it).
        private string DirectoryPath = Application.StartupPath;

        // Temp folder made at load.
        private string tempDirectory = string.Empty;

        // Desktop folder of the run, the sync folder of modes 18/19, the mbox path and the archive.
        private string desktopOutputPath = string.Empty;
        private string defaultOutputRoot = string.Empty;
        private string currentMboxPath = string.Empty;
        private string tarGzPath = string.Empty;
        private string notesTargetPath = string.Empty;

        // Options: file name pattern, folder-name preset, PST size limit, encoding.
        private int iSelectedIndex;
        private int PresetIndex;
        private int PstSizeLimitIndex;
        private int selectedEncodingIndex;

        private bool attachmentsSaved;

        private Random random = new Random();

        #endregion

        #region PST and mbox

        private Aspose.Email.Storage.Pst.PersonalStorage CurrentPst;
        private string CurrentPstPath = string.Empty;
        private string CurrentPstFilePath = string.Empty;
        private string PstDisplayName = string.Empty;
        private int PstSplitCount;
        private bool SplitOccurred;
        private Aspose.Email.Storage.Pst.FolderInfo LastFolder;

        private Aspose.Email.Storage.Mbox.MboxrdStorageWriter mboxWriter;
        private List<int> itemOffsets = new List<int>();
        private List<int> itemSizes = new List<int>();

        #endregion

        #region Notes

        private Domino.NotesSessionClass notesSession;
        private Domino.NotesDatabase sess_db_doc;
        private object sess_doc;

        #endregion

        #region IMAP and Gmail

        private string strIMAP_Server = string.Empty;
        private int iIMAP_Port;
        private string strIMAP_UserName = string.Empty;
        private string strIMAP_Password = string.Empty;

        // 1: MailBee, 0: Aspose IMAP.
        private int i_TransferEngine;

        // True when the target folder had to be created under the prefixed root.
        private bool b_RootLocationChanged;

        private Chilkat.Imap cKImap_Client;
        private Aspose.Email.Clients.Imap.ImapClient aspose_Client;
        private MailBee.ImapMail.Imap mailbee_mailClient;
        private List<MailBee.Mime.Attachment> mbAttachments = new List<MailBee.Mime.Attachment>();

        // Google sign-in (Stubs.GmailAuthorizer.CreateGmailService).
        private Google.Apis.Gmail.v1.GmailService gmailService;
        private Google.Apis.Auth.OAuth2.UserCredential gmailCredential;
        private string gmailAccessToken = string.Empty;
        private string gmailApplicationName = string.Empty;
        private string gmailClientId = string.Empty;
        private string gmailClientSecret = string.Empty;
        private string gmailUnusedArgument1 = string.Empty;
        private string gmailUnusedArgument3 = string.Empty;
        private List<string> gmailAccounts = new List<string>();

        #endregion

        #region Exchange and Office 365

        private Aspose.Email.Clients.Exchange.WebService.IEWSClient Client;
        private Aspose.Email.Clients.Exchange.ExchangeMailboxInfo mailboxInfo;
        private Aspose.Email.Clients.Exchange.ExchangeMailboxInfo useInfo;
        private Aspose.Email.Clients.Exchange.ExchangeFolderInfo TargetFolder;
        private string serviceUrl = string.Empty;
        private Aspose.Email.Clients.OAuthNetworkCredential oauthCredential;
        private Microsoft.Identity.Client.IPublicClientApplication authClient;
        private string publicClientId = string.Empty;
        private string tenantDomain = string.Empty;
        private string ExchangeAccountMatch = string.Empty;

        // Mailboxes listed by the server (impersonation), true once listed.
        private Aspose.Email.PersonalInfo.Contact[] sourceContacts = new Aspose.Email.PersonalInfo.Contact[0];
        private bool adminMailboxesListed;

        // Target address per source folder (index-aligned with FolderNames), set by the mapping.
        private List<string> MailboxAddresses = new List<string>();
        private bool usePolicyMapping;

        // Tenant users read over Graph: names, addresses, ids.
        private List<string> tenantUserNames = new List<string>();
        private List<string> tenantUserAddresses = new List<string>();
        private List<string> tenantUserIds = new List<string>();

        // Impersonated user addresses and their administrator addresses, index-aligned.
        private List<string> impersonatedAddresses = new List<string>();
        private List<string> administratorAddresses = new List<string>();
        private string administrator_Email_Address = string.Empty;

        // Organizer of uploaded calendar items.
        private string defaultOrganizerAddress = string.Empty;
        private string primaryOrganizerAddress = string.Empty;

        #endregion

        #region Graph

        // Source and target app registrations (filled by InitializeLicenses).
        private AccessParameters graphAccess;
        private AccessParameters graphAccessTarget;

        private List<string> AddressList = new List<string>();
        private Dictionary<string, Microsoft.Graph.Models.User> userByIdMapTarget = new Dictionary<string, Microsoft.Graph.Models.User>();
        private string strTargetEventfolderId = string.Empty;
        private string SafeSubject = string.Empty;
        private string SafeMailSubject = string.Empty;

        #endregion

        #region Licence keys

        private string mapiLicenseKey = string.Empty;
        private string ewsLicenseKey = string.Empty;
        private string ewsLicenseKey2 = string.Empty;
        private string ewsUserName = string.Empty;
        private string conversionLicenseKey = string.Empty;

        #endregion
    }
}
