using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using App.Strings;
using Xunit;

namespace WelneLix.Tests
{
    /// <summary>
    /// The IMAP and Gmail upload modes against the local dovecot: the checks of the typed account, the hosts tried in
    /// turn, the folders made for a store file, and the uploads by each client. Users (imap/users): alice, whose folders
    /// nest with "/" as at the webmail providers, and carol, whose server takes folders only under "INBOX.".
    /// </summary>
    public class ImapTests : IClassFixture<ImapServer>
    {
        private readonly ImapServer server;

        public ImapTests(ImapServer server)
        {
            this.server = server;
        }

        [Fact]
        public void EmptyFieldsAWrongPasswordAndNoServerGiveTheProgramsMessages()
        {
            string port = server.SslPort.ToString();
            Assert.Equal(new[] { StringTable.StringAt548() }, Run(31, "alice", "", "localhost", port));
            Assert.Equal(new[] { StringTable.StringAt557() }, Run(31, "alice", "alice-pass", "", port));
            Assert.Equal(new[] { StringTable.StringAt558() }, Run(31, "alice", "alice-pass", "localhost", ""));
            Assert.Equal(new[] { StringTable.StringAt565() }, Run(31, "alice", "wrong", "localhost", port));
            // Without details, mode 30 tries its three hosts with the MailBee client, then with the Aspose one.
            Unreachable(() => Assert.Equal(new[] { StringTable.StringAt565() }, Run(30, "alice", "alice-pass", details: false)),
                StringTable.StringAt556(), StringTable.StringAt559(), StringTable.StringAt560());
            Assert.DoesNotContain(server.Folders("alice"), name => name.StartsWith("Run"));
        }

        [Fact]
        public void FoldersAreMadePerStoreFileInTheServersLayoutAndNoneWhenMerging()
        {
            string port = server.SslPort.ToString();
            Run(31, "alice", "alice-pass", "localhost", port, folder: "Alice1");
            Assert.Contains("Alice1/Store.db", server.Folders("alice"));

            Run(31, "alice", "alice-pass", "localhost", port, folder: "Alice2", merge: true);
            Assert.DoesNotContain(server.Folders("alice"), name => name.StartsWith("Alice2"));

            // The top-level name is refused, so the folder goes under the "INBOX." prefix.
            Run(31, "carol", "carol-pass", "localhost", port, folder: "Carol1");
            Assert.Contains("INBOX.Carol1.Store.db", server.Folders("carol"));

            // Without details, through the MailBee client on the plain port: the store file's name is kept as one level.
            Run(31, "carol", "carol-pass", "localhost", server.PlainPort.ToString(), false, "Carol2");
            Assert.Contains("INBOX.Carol2.Store_db", server.Folders("carol"));
        }

        [Fact]
        public void TheNextHostOrTheTypedLoginIsTriedWhenTheFirstFails()
        {
            Unreachable(() => Support.WithWindow(window =>
            {
                Assert.DoesNotContain(StringTable.StringAt565(), Run(window, 30, "alice", "alice-pass", folder: "Hosts30"));
                Assert.Equal(StringTable.StringAt559(), Support.Get<string>(window, "strIMAP_Server"));
            }), StringTable.StringAt556());
            Assert.Contains("Hosts30/Store.db", server.Folders("alice"));

            Unreachable(() => Support.WithWindow(window =>
            {
                Run(window, 29, "alice", "alice-pass", details: false, folder: "Hosts29");
                Assert.Equal(StringTable.StringAt568(), Support.Get<string>(window, "strIMAP_Server"));
                Assert.Equal(1, Support.Get<int>(window, "i_TransferEngine"));
            }), StringTable.StringAt555());
            Assert.Contains("Hosts29", server.Folders("alice"));

            // Mode 22 signs in as "alice@gmail.com" first, then as typed.
            Support.WithWindow(window =>
            {
                Run(window, 22, "alice", "alice-pass", details: false, folder: "Login22");
                Assert.Equal("alice", Support.Get<string>(window, "strIMAP_UserName"));
            });
            Assert.Contains("Login22/Store.db", server.Folders("alice"));
        }

        /// <summary>Runs action with the named fixed hosts sent to a closed port of this machine.</summary>
        private static void Unreachable(Action action, params string[] hosts)
        {
            string redirect = Environment.GetEnvironmentVariable(ImapServer.Redirect);
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            string nowhere = "127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            try
            {
                Environment.SetEnvironmentVariable(ImapServer.Redirect, string.Concat(hosts.Select(host => host + "=" + nowhere + ";")) + redirect);
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable(ImapServer.Redirect, redirect);
            }
        }

        // The sample store's folders and messages (subject after its folder), as uploaded under the run's folder.
        private static readonly string[] SampleFolders =
        {
            "sample", "sample/alice@example.com", "sample/alice@example.com/Calendar", "sample/alice@example.com/Contacts",
            "sample/alice@example.com/Drafts", "sample/alice@example.com/Inbox", "sample/alice@example.com/Inbox/Projects",
            "sample/alice@example.com/Inbox/Projects/2024", "sample/alice@example.com/Sent Items", "sample/bob@example.org",
            "sample/bob@example.org/Archive", "sample/bob@example.org/Archive/Old", "sample/bob@example.org/Inbox"
        };

        private static readonly string[] SampleMessages =
        {
            "sample/alice@example.com/Inbox/Meeting agenda", "sample/alice@example.com/Inbox/Projects/2024/Budget 2024",
            "sample/alice@example.com/Inbox/Projects/Grüße aus München – Projektplan", "sample/alice@example.com/Inbox/Welcome to the team",
            "sample/alice@example.com/Sent Items/Re: Welcome to the team", "sample/bob@example.org/Archive/Old/Old notes",
            "sample/bob@example.org/Inbox/Newsletter March"
        };

        /// <summary>
        /// Runs mode as a user does (Support.Convert: the sample store scanned and ticked, options, Next) and
        /// checks that the run's folder on the server holds every folder of the store and every message, read and filed
        /// under its own date. Returns the run's folder, which the completion message names after its mode's text.
        /// </summary>
        private string Upload(int mode, string completion, Action<MainWindow> options)
        {
            string run = null;
            Support.InFolder(root =>
            {
                IList<StandIn.SampleStore.Item> items = StandIn.SampleStore.Write(Path.Combine(root, "source", "sample.db"));
                // A run's folder is named by its start time to the second: start in a second that names no earlier run.
                Support.Until(() => !server.Folders("alice").Any(f => f.StartsWith(DateTime.Now.ToString(StringTable.strDateTimeFormat()))));
                List<string> texts = Support.Convert(root, mode, options);
                Assert.StartsWith(StringTable.StringAt581() + completion, texts.Single());
                run = texts[0].Substring((StringTable.StringAt581() + completion).Length);

                Assert.Equal(SampleFolders, server.Folders("alice").Where(f => f.StartsWith(run + "/")).Select(f => f.Substring(run.Length + 1)).OrderBy(f => f, StringComparer.Ordinal));
                string[][] messages = server.Messages("alice").Where(m => m[0].StartsWith(run + "/")).ToArray();
                Assert.Equal(SampleMessages, messages.Select(m => m[0].Substring(run.Length + 1) + "/" + m[1]).OrderBy(m => m, StringComparer.Ordinal));
                foreach (string[] message in messages)
                {
                    Assert.Contains(@"\Seen", message[2]);
                    Assert.Equal(items.Single(i => i.Subject == message[1]).Received.Value.ToString("yyyy-MM-dd HH:mm:ss"), message[3]);
                }
            });
            return run;
        }

        private static void Account(MainWindow window, string user, string password, string host = "", string port = "")
        {
            Support.Get<TextBox>(window, "userNameBox").Text = user;
            Support.Get<TextBox>(window, "passwordBox").Text = password;
            Support.Get<TextBox>(window, "primaryValueBox").Text = host;
            Support.Get<TextBox>(window, "secondaryValueBox").Text = port;
        }

        [Fact]
        public void UploadPutsEveryTickedFolderAndMessageIntoTheAccount()
        {
            // Mode 31 with the server typed: the connection check (MailBee's client, which takes TLS on port 993 only)
            // passes on the plain port, and that client uploads.
            Upload(31, StringTable.StringAt600(), window => Account(window, "alice", "alice-pass", "localhost", server.PlainPort.ToString()));
        }

        [Fact]
        public void TheOtherClientsUploadTheSame()
        {
            // Mode 24 with details ticked: Chilkat's client, to the fixed host that the setting sends here.
            Upload(24, StringTable.StringAt597(), window =>
            {
                Account(window, "alice", "alice-pass");
                Support.Get<CheckBox>(window, "detailsCheckBox").Checked = true;
            });
            // Mode 22 without Google sign-in or details: the check refuses "alice@gmail.com", so Aspose's client signs
            // in as typed and uploads.
            Upload(22, StringTable.StringAt595(), window =>
            {
                Support.Get<CheckBox>(window, "hideDetailsCheckBox").Checked = false;
                Account(window, "alice", "alice-pass");
            });
        }

        [Fact]
        public void GoogleSignInUploadsTheTickedFoldersAsLabels()
        {
            // Mode 22 as it opens (sign in with Google ticked): the address typed, signed in by the stand-in, whose token
            // the server takes for alice's mail; the token is kept in the program's token folder.
            Support.InFolder(install =>
            {
                MainWindow signedIn = null;
                string run = Upload(22, StringTable.StringAt595(), window =>
                {
                    signedIn = window;
                    Support.Set(window, "strInstallationPath", install);
                    Support.Get<TextBox>(window, "userNameBox").Text = "alice@gmail.com";
                });
                Assert.Single(Directory.GetFiles(install + "/GmailToken"));
                // The account's labels, as the program reads them, include the uploaded folders.
                var service = Support.Get<Google.Apis.Gmail.v1.GmailService>(signedIn, "gmailService");
                foreach (string folder in SampleFolders)
                    Assert.True((bool)Support.Call(signedIn, "TryFindLabelId", service, "alice@gmail.com", run + "/" + folder, null), folder);
            });
        }

        [Fact]
        public void GoogleSignInWithoutAnAddressOrAKeptTokenGivesTheProgramsOwnPath()
        {
            Support.WithWindow(window =>
            {
                Support.Get<ComboBox>(window, "formatComboBox").SelectedIndex = 22;
                Assert.Equal(new[] { StringTable.StringAt543() }, Support.Answering(() => Support.Call(window, "GmailOption")));
                Support.Get<ComboBox>(window, "formatComboBox").SelectedIndex = 28;
                Assert.Equal(new[] { StringTable.StringAt569() }, Support.Answering(() => Support.Call(window, "GmailOption")));
            });

            // The token folder can't be made (a file has its name): the sign-in fails, the program says so and no upload
            // starts.
            Support.InFolder(root =>
            {
                File.WriteAllText(Path.Combine(root, "GmailToken"), "");
                string[] before = server.Folders("alice");
                List<string> texts = Support.Convert(root, 22, window =>
                {
                    Support.Set(window, "strInstallationPath", root);
                    Support.Get<TextBox>(window, "userNameBox").Text = "alice@gmail.com";
                });
                Assert.Equal(new[] { StringTable.StringAt542() }, texts);
                Assert.Equal(before, server.Folders("alice"));
            });
        }

        private static List<string> Run(int mode, string user, string password, string host = "", string port = "", bool details = true, string folder = "Run", bool merge = false)
        {
            List<string> texts = null;
            Support.WithWindow(window => texts = Run(window, mode, user, password, host, port, details, folder, merge));
            return texts;
        }

        /// <summary>
        /// Sets the options step of an IMAP mode as the user and the Next button leave it (account typed, one store file
        /// ticked, the target folder name where Next writes its time stamp), then runs the conversion as exchangeWorker
        /// does and waits for the upload thread it may start. Every message box is closed; their texts are returned.
        /// </summary>
        private static List<string> Run(MainWindow window, int mode, string user, string password, string host = "", string port = "", bool details = true, string folder = "Run", bool merge = false)
        {
            Support.Get<ComboBox>(window, "formatComboBox").SelectedIndex = mode;
            Support.Get<CheckBox>(window, "hideDetailsCheckBox").Checked = false;
            Support.Get<CheckBox>(window, "detailsCheckBox").Checked = details;
            Support.Get<CheckBox>(window, "MergeIntoSingleFolderCheckBox").Checked = merge;
            Account(window, user, password, host, port);
            Support.Get<TextBox>(window, "outputPathBox").Text = folder;
            Support.Get<List<string>>(window, "srcMboxFiles").Add("/store/Store.db");
            Support.Get<List<TreeNode>>(window, "srchItemDB").Add(null);

            return Support.Answering(() =>
            {
                Support.Call(window, "RunConversion", null, null);
                Thread upload = Support.Get<Thread>(window, "workerThread");
                Support.Until(() => upload?.IsAlive != true);
            });
        }
    }
}
