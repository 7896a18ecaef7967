using System;
using System.Collections.Generic;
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
    /// The IMAP upload modes up to the upload itself, against the local dovecot: the checks of the typed account, the
    /// hosts tried in turn, and the folders made for a store file. Users (imap/users): alice, whose folders nest with
    /// "/" as at the webmail providers, and carol, whose server takes folders only under "INBOX.".
    /// </summary>
    public class ImapTests : IClassFixture<ImapServer>
    {
        private readonly ImapServer server;

        public ImapTests(ImapServer server)
        {
            this.server = server;
        }

        [Fact]
        public void EmptyFieldsAndWrongPasswordsGiveTheProgramsMessages()
        {
            string port = server.SslPort.ToString();
            Assert.Equal(new[] { StringTable.StringAt548() }, Run(31, "alice", "", "localhost", port));
            Assert.Equal(new[] { StringTable.StringAt557() }, Run(31, "alice", "alice-pass", "", port));
            Assert.Equal(new[] { StringTable.StringAt558() }, Run(31, "alice", "alice-pass", "localhost", ""));
            Assert.Equal(new[] { StringTable.StringAt544() }, Run(24, "", "alice-pass"));
            Assert.Equal(new[] { StringTable.StringAt565() }, Run(31, "alice", "wrong", "localhost", port));
            // Without details, mode 30 tries its three hosts with the MailBee client, then with the Aspose one.
            Assert.Equal(new[] { StringTable.StringAt565() }, Run(30, "alice", "wrong", details: false));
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
            string redirect = Environment.GetEnvironmentVariable(ImapServer.Redirect);
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            string nowhere = "127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            try
            {
                Environment.SetEnvironmentVariable(ImapServer.Redirect, StringTable.StringAt556() + "=" + nowhere + ";" + redirect);
                Support.WithWindow(window =>
                {
                    Assert.DoesNotContain(StringTable.StringAt565(), Run(window, 30, "alice", "alice-pass", folder: "Hosts30"));
                    Assert.Equal(StringTable.StringAt559(), Support.Get<string>(window, "strIMAP_Server"));
                });
                Assert.Contains("Hosts30/Store.db", server.Folders("alice"));

                Environment.SetEnvironmentVariable(ImapServer.Redirect, StringTable.StringAt555() + "=" + nowhere + ";" + redirect);
                Support.WithWindow(window =>
                {
                    Run(window, 29, "alice", "alice-pass", details: false, folder: "Hosts29");
                    Assert.Equal(StringTable.StringAt568(), Support.Get<string>(window, "strIMAP_Server"));
                    Assert.Equal(1, Support.Get<int>(window, "i_TransferEngine"));
                });
                Assert.Contains("Hosts29", server.Folders("alice"));
            }
            finally
            {
                Environment.SetEnvironmentVariable(ImapServer.Redirect, redirect);
            }

            // Mode 22 signs in as "alice@gmail.com" first, then as typed.
            Support.WithWindow(window =>
            {
                Run(window, 22, "alice", "alice-pass", details: false, folder: "Login22");
                Assert.Equal("alice", Support.Get<string>(window, "strIMAP_UserName"));
            });
            Assert.Contains("Login22/Store.db", server.Folders("alice"));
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
        /// does and waits for the upload thread it may start. Every message box is closed as a user would; their texts
        /// are returned.
        /// </summary>
        private static List<string> Run(MainWindow window, int mode, string user, string password, string host = "", string port = "", bool details = true, string folder = "Run", bool merge = false)
        {
            Support.Get<ComboBox>(window, "formatComboBox").SelectedIndex = mode;
            Support.Get<CheckBox>(window, "hideDetailsCheckBox").Checked = false;
            Support.Get<CheckBox>(window, "detailsCheckBox").Checked = details;
            Support.Get<CheckBox>(window, "MergeIntoSingleFolderCheckBox").Checked = merge;
            Support.Get<TextBox>(window, "userNameBox").Text = user;
            Support.Get<TextBox>(window, "passwordBox").Text = password;
            Support.Get<TextBox>(window, "primaryValueBox").Text = host;
            Support.Get<TextBox>(window, "secondaryValueBox").Text = port;
            Support.Get<TextBox>(window, "outputPathBox").Text = folder;
            Support.Get<List<string>>(window, "srcMboxFiles").Add("/store/Store.db");
            Support.Get<List<TreeNode>>(window, "srchItemDB").Add(null);

            var texts = new List<string>();
            var closed = new HashSet<Form>();
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && closed.Add(f)).ToList())
                    {
                        texts.Add(Support.Get<string>(box, "msgbox_text"));
                        box.BeginInvoke(new Action(box.Close));
                    }
                };
                timer.Start();
                Support.Call(window, "RunConversion", null, null);
                Thread upload = Support.Get<Thread>(window, "workerThread");
                DateTime end = DateTime.Now.AddSeconds(60);
                while (upload != null && upload.IsAlive)
                {
                    Assert.True(DateTime.Now < end, "the upload thread did not end");
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
            }
            return texts;
        }
    }
}
