using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App.Strings;
using Aspose.Email.Clients.Exchange;
using Microsoft.Identity.Client;
using Xunit;

namespace WelneLix.Tests
{
    /// <summary>
    /// Exchange (modes 26, 27) and Office 365 (mode 23) against the EWS stand-in, whose servers live in a temporary
    /// WELNELIX_EWS_ROOT: alice may impersonate, bob may not.
    /// </summary>
    public class ExchangeTests : IDisposable
    {
        private const string Alice = "alice@contoso.test";
        private const string Bob = "bob@contoso.test";
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own tree, and the "N"
        /// format keeps dashes out of the name.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "welnelix-ews-" + Guid.NewGuid().ToString("N"));

        public ExchangeTests()
        {
            // Both servers get the same accounts: "exchange.test" is typed for modes 26 and 27,
            // and the other is the host that SignIn hands over as the service URL.
            foreach (string server in new[] { "exchange.test", new Uri(StringTable.ag()).Host })
            {
                Directory.CreateDirectory(Path.Combine(root, server));
                // Each line holds an address, a tab, a password and, for alice only, a tab and the
                // impersonation right. The trailing newline lets later appends start on a line of
                // their own.
                File.WriteAllText(Path.Combine(root, server, "accounts"), Alice + "\tsecret\timpersonation\n" + Bob + "\tpassword\n");
            }
            // The variable is process-wide, so Dispose clears it again before the tree is deleted.
            Environment.SetEnvironmentVariable("WELNELIX_EWS_ROOT", root);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WELNELIX_EWS_ROOT", null);
            // SignIn and some tests set this one, so it is cleared even when a test never did.
            Environment.SetEnvironmentVariable("WELNELIX_SIGNIN_USER", null);
            Directory.Delete(root, true);
        }

        private string Mailbox(string address, params string[] folders) =>
            Path.Combine(new[] { root, new Uri(StringTable.ag()).Host, address }.Concat(folders).ToArray());

        // The window as mode 23's sign-in leaves it (ConnectTargetMailbox): the user's token client and the endpoint.
        private static void SignIn(MainWindow window, string user)
        {
            // This must be set before the token request, which signs in as the user this variable
            // names.
            Environment.SetEnvironmentVariable("WELNELIX_SIGNIN_USER", user);
            IPublicClientApplication app = PublicClientApplicationBuilder.Create(string.Empty).Build();
            app.AcquireTokenInteractive(new[] { StringTable.StringAt808() }).ExecuteAsync().Wait();
            Support.Set(window, "authClient", app);
            Support.Set(window, "serviceUrl", StringTable.ag());
            Support.Get<TextBox>(window, "userNameBox").Text = user;
            // With names left unsanitized, folder names reach the server unchanged, and "Import"
            // is the target folder that sources land under.
            Support.Get<CheckBox>(window, "sanitizeNamesCheck").Checked = false;
            Support.Set(window, "CurrentTargetName", "Import");
        }

        private static readonly Action<Form> OK = Support.Press(DialogResult.OK);

        private static ExchangeFolderInfo Resolve(MainWindow window, int itemType, string mailboxUser, string sourceFolder, bool isContact = false)
        {
            // The third argument is where the method hands back the folder. It is read from this
            // same array after the call and is null when nothing was resolved.
            object[] args = { itemType, mailboxUser, null, sourceFolder, string.Empty, false, isContact, false, false, false, false };
            Support.Call(window, "ConnectAndResolveFolder", args);
            return (ExchangeFolderInfo)args[2];
        }

        [Fact]
        public void SignInFailuresGiveTheProgramsOwnMessages()
        {
            Support.WithWindow(window =>
            {
                ComboBox format = Support.Get<ComboBox>(window, "formatComboBox");
                TextBox user = Support.Get<TextBox>(window, "userNameBox");
                TextBox password = Support.Get<TextBox>(window, "passwordBox");

                format.SelectedIndex = 26;
                Support.Get<TextBox>(window, "primaryValueBox").Text = "exchange.test";
                password.Text = "secret";
                // First a password with no user name, then a domain-form name with a wrong
                // password. Each gives its own message, and no Client is kept.
                Assert.Equal(new[] { StringTable.StringAt537() }, Support.Answering(() => Support.Call(window, "ExchangeServerOption"), OK));
                user.Text = "CONTOSO\\alice";
                password.Text = "wrong";
                Assert.Equal(new[] { StringTable.StringAt541() }, Support.Answering(() => Support.Call(window, "ExchangeServerOption"), OK));
                Assert.Null(Support.Get<object>(window, "Client"));

                format.SelectedIndex = 23;
                user.Text = " ";
                // A blank user name is refused with its own message.
                Assert.Equal(new[] { StringTable.GetString1590() }, Support.Answering(() => Support.Call(window, "ConnectTargetMailbox"), OK));
                // Nobody signs in (WELNELIX_SIGNIN_USER is unset), so no endpoint takes the request.
                user.Text = Alice;
                Assert.Equal(new[] { StringTable.GetString1599() }, Support.Answering(() => Support.Call(window, "ConnectTargetMailbox"), OK));
                Assert.Null(Support.Get<object>(window, "Client"));
                // Signed in as bob, with alice's address typed: her mailbox can't be read, so no run starts.
                Environment.SetEnvironmentVariable("WELNELIX_SIGNIN_USER", Bob);
                Assert.Equal(new[] { StringTable.GetString1599() }, Support.Answering(() => Support.Call(window, "ConnectTargetMailbox"), OK));
            });
        }

        // The subjects of the messages, the names of the contacts and the titles of the calendar items in a mailbox folder.
        private static string[] Items(string folder) =>
            Directory.GetFiles(folder).Select(file => file.EndsWith(".eml") ? MimeKit.MimeMessage.Load(file).Subject
                : File.ReadAllLines(file).Single(l => l.StartsWith("FN:") || l.StartsWith("SUMMARY:"))).OrderBy(t => t, StringComparer.Ordinal).ToArray();

        [Fact]
        public void ExchangeUploadsEveryTickedFolderWithItsItems()
        {
            List<string> texts = Support.Convert(Path.Combine(root, "run"), 26, window =>
            {
                Support.Get<TextBox>(window, "primaryValueBox").Text = "exchange.test";
                Support.Get<TextBox>(window, "userNameBox").Text = "alice";
                Support.Get<TextBox>(window, "passwordBox").Text = "secret";
            });

            Assert.StartsWith(StringTable.StringAt581() + StringTable.StringAt614(), texts[0]);
            // Under the run's folder (named by its time), the tree of the store.
            string store = Directory.GetDirectories(Path.Combine(root, "exchange.test", Alice), "sample", SearchOption.AllDirectories).Single();
            Assert.Equal(new[] { "Meeting agenda", "Welcome to the team" }, Items(Path.Combine(store, "alice@example.com", "Inbox")));
            Assert.Equal(new[] { "Budget 2024" }, Items(Path.Combine(store, "alice@example.com", "Inbox", "Projects", "2024")));
            Assert.Equal(new[] { "FN:Carol Smith", "FN:Jürgen Müller" }, Items(Path.Combine(store, "alice@example.com", "Contacts")));
            Assert.Equal(new[] { "SUMMARY:Project meeting" }, Items(Path.Combine(store, "alice@example.com", "Calendar")));
            // Without impersonation, bob's store folder goes into the signed-in user's mailbox
            // too.
            Assert.Equal(new[] { "Old notes" }, Items(Path.Combine(store, "bob@example.org", "Archive", "Old")));

            // With "impersonate users", Next lists the server's mailboxes and maps a store folder per owner to the first
            // mailbox that matches it: bob's, not a later one that matches only ignoring case.
            File.AppendAllText(Path.Combine(root, "exchange.test", "accounts"), "BOBBY@contoso.test\tpassword\n");
            Support.InFolder(source =>
            {
                // The store sits under a folder named "bob", which is the owner to be matched.
                StandIn.SampleStore.Write(Path.Combine(source, "bob", "sample.db"));
                Support.WithWindow(window =>
                {
                    Support.Scan(window, source);
                    Support.Get<ComboBox>(window, "formatComboBox").SelectedIndex = 26;
                    Support.Get<TextBox>(window, "primaryValueBox").Text = "exchange.test";
                    Support.Get<TextBox>(window, "userNameBox").Text = "alice";
                    Support.Get<TextBox>(window, "passwordBox").Text = "secret";
                    Support.Get<CheckBox>(window, "ImpersonateUsersCheckBox").Checked = true;
                    DataGridView grid = Support.Get<DataGridView>(window, "reportGrid");
                    Support.Call(window, "OnNextClicked", null, EventArgs.Empty);
                    // Next works in the background worker, so the grid is read only once it has
                    // its row and the worker is idle.
                    Support.Until(() => grid.Rows.Count == 1 && !Support.Get<System.ComponentModel.BackgroundWorker>(window, "exchangeWorker").IsBusy);
                    Assert.Equal("bob <bob@contoso.test>", grid.Rows[0].Cells[1].Value);
                });
            });
        }

        [Fact]
        public void Office365SignsInTheUserAndUploadsIntoTheirMailbox()
        {
            // This is set before the run so that mode 23 signs in as bob.
            Environment.SetEnvironmentVariable("WELNELIX_SIGNIN_USER", Bob);
            List<string> texts = Support.Convert(Path.Combine(root, "run"), 23, window => Support.Get<TextBox>(window, "userNameBox").Text = Bob);

            Assert.StartsWith(StringTable.StringAt581() + StringTable.StringAt611(), texts[0]);
            string store = Directory.GetDirectories(Mailbox(Bob), "sample", SearchOption.AllDirectories).Single();
            Assert.Equal(new[] { "Meeting agenda", "Welcome to the team" }, Items(Path.Combine(store, "alice@example.com", "Inbox")));
            Assert.Equal(new[] { "Old notes" }, Items(Path.Combine(store, "bob@example.org", "Archive", "Old")));
            // Contact and calendar folders are only looked up in the target: their items go to the mailbox's own.
            Assert.Equal(new[] { "FN:Carol Smith", "FN:Jürgen Müller" }, Items(Mailbox(Bob, "Contacts")));
            Assert.Equal(new[] { "SUMMARY:Project meeting" }, Items(Mailbox(Bob, "Calendar")));
            Assert.False(Directory.Exists(Mailbox(Alice)));
        }

        [Fact]
        public void ConnectAndResolveFolderBuildsTheSourcePathUnderTheTargetAndReusesExistingFolders()
        {
            Support.WithWindow(window =>
            {
                SignIn(window, Alice);
                // The names differ only in case from "Import" and "Projects", so resolving must
                // reuse these folders rather than make new ones.
                Directory.CreateDirectory(Mailbox(Alice, "import", "PROJECTS"));

                ExchangeFolderInfo folder = Resolve(window, 24, string.Empty, "Projects\\2024");
                // Resolving the same path twice returns the same folder.
                Assert.Equal(folder.Uri, Resolve(window, 24, string.Empty, "Projects\\2024").Uri);
                // Only one "2024" folder exists anywhere in the mailbox.
                Assert.Equal(new[] { Mailbox(Alice, "import", "PROJECTS", "2024") },
                    Directory.GetDirectories(Mailbox(Alice), "2024", SearchOption.AllDirectories));

                // Contact folders are only looked up under the default one, never made.
                Assert.Null(Resolve(window, 24, string.Empty, "Friends", isContact: true));
                // The server already has a Contacts folder, and it stays without subfolders.
                Assert.Empty(Directory.GetDirectories(Mailbox(Alice, "Contacts")));
            });
        }

        [Fact]
        public void ConnectAndResolveFolderMergesIntoTheDefaultFoldersAndMapsLocalisedNames()
        {
            Support.WithWindow(window =>
            {
                SignIn(window, Alice);
                // currentFolderName is set before each resolve, as the folder's own name.
                Support.Get<CheckBox>(window, "MergeIntoSingleFolderCheckBox").Checked = true;
                Func<string, string, ExchangeFolderInfo> merge = (name, path) =>
                {
                    Support.Set(window, "currentFolderName", name);
                    return Resolve(window, 24, string.Empty, path);
                };

                Assert.EndsWith("/Inbox", merge("Inbox", "Inbox").Uri);
                merge("Sub", "Inbox\\Sub");
                merge("Birthdays", "Calendar\\Birthdays");
                merge("2019", "Archive\\2019");
                // Subfolders go straight under the mailbox's top folders of the same name, and no
                // Import folder is made.
                Assert.True(Directory.Exists(Mailbox(Alice, "Inbox", "Sub")));
                Assert.True(Directory.Exists(Mailbox(Alice, "Calendar", "Birthdays")));
                Assert.True(Directory.Exists(Mailbox(Alice, "Archive", "2019")));
                Assert.False(Directory.Exists(Mailbox(Alice, "Import")));

                // "Map folder names from" a language picked by its name: that language's inbox merges into the inbox.
                Support.Get<CheckBox>(window, "sanitizeNamesCheck").Checked = true;
                ComboBox presets = Support.Get<ComboBox>(window, "fileNamingComboBox");
                presets.SelectedIndex = presets.Items.IndexOf("French");
                Assert.EndsWith("/Inbox", merge("Boîte de réception", "Boîte de réception").Uri);
            });
        }

        [Fact]
        public void ConnectAndResolveFolderImpersonatesOnlyForOffice365ItemsAndOnlyWithTheRight()
        {
            Support.WithWindow(window =>
            {
                SignIn(window, Alice);
                Support.Get<CheckBox>(window, "ImpersonateUsersCheckBox").Checked = true;
                // Type 11 is resolved in bob's mailbox, and type 24 in the signed-in user's even
                // though bob is named.
                Resolve(window, 11, Bob, "Projects");
                Resolve(window, 24, Bob, "Reports");
                Assert.True(Directory.Exists(Mailbox(Bob, "Import", "Projects")));
                Assert.True(Directory.Exists(Mailbox(Alice, "Import", "Reports")));
                Assert.False(Directory.Exists(Mailbox(Alice, "Import", "Projects")));

                // Bob may not impersonate: no folder is made for alice, neither in her mailbox nor in his.
                SignIn(window, Bob);
                Assert.Null(Resolve(window, 11, Alice, "Plans"));
                Assert.False(Directory.Exists(Mailbox(Bob, "Import", "Plans")));
                Assert.False(Directory.Exists(Mailbox(Alice, "Import", "Plans")));
            });
        }
    }
}
