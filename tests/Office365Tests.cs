using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Aspose.Email.Mapi;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Xunit;
using Message = Microsoft.Graph.Models.Message;

namespace WelneLix.Tests
{
    public class Office365Tests
    {
        /// <summary>
        /// Five directory entries. The last has no mail, only a userPrincipalName, so the picker
        /// and the column menu must leave it out and list four addresses.
        /// </summary>
        private const string Users = @"[
  {""displayName"": ""Administrator"", ""mail"": ""admin@example.com""},
  {""displayName"": ""Alice Smith"", ""mail"": ""alice.smith@example.com""},
  {""displayName"": ""Bob Jones"", ""mail"": ""bob.jones@example.com""},
  {""displayName"": ""Carol White"", ""mail"": ""carol.white@example.com""},
  {""displayName"": ""Meeting Room"", ""mail"": null, ""userPrincipalName"": ""room1@example.com""}
]";

        [Fact]
        public void Mode25ImpersonationListsUsersMapsFoldersAndValidates()
        {
            // The source holds a store in a folder per mailbox owner.
            Support.InFolder(root =>
            {
                // Each owner folder tests one matching rule. "alice.smith" matches as it is. "BOB"
                // matches "bob.jones" ignoring case once the address is cut at the dot.
                // "carol.archive" and "carol.white" share "carol" before the dot. "zed" matches
                // nothing.
                foreach (string owner in new[] { "alice.smith", "BOB", "carol.archive", "zed" })
                    StandIn.SampleStore.Write(Path.Combine(root, "source", owner, "sample.db"));
                using (var server = new GraphServer(Users))
                {
                    Support.WithWindow(window =>
                    {
                        Support.Scan(window, Path.Combine(root, "source"));
                        Support.Get<ComboBox>(window, "formatComboBox").SelectedIndex = 25;
                        Support.Get<CheckBox>(window, "chxAdvanceSetting").Checked = true;
                        Support.Get<CheckBox>(window, "ImpersonateUsersCheckBox").Checked = true;
                        Support.Get<TextBox>(window, "userNameBox").Text = "admin@example.com";
                        Support.Set(window, "OutputDirectory", root);
                        DataGridView grid = Support.Get<DataGridView>(window, "reportGrid");

                        // The account picker (on the window's thread) lists the tenant's users that have a mailbox; continuing
                        // with none ticked gives the picker's own warning, then all are ticked and taken.
                        SearchMails picker = null;
                        List<string> shown = null;
                        bool onWindowThread = false;
                        // Answering runs the first action and hands each form that opens, in turn,
                        // to the next handler: first the picker, then the warning box. It returns
                        // the texts it collected.
                        List<string> warnings = Support.Answering(() =>
                        {
                            Support.Call(window, "OnNextClicked", null, EventArgs.Empty);
                            // Four rows, one per owner folder, show that the mapping ran after the
                            // picker closed.
                            Support.Until(() => grid.Rows.Count == 4);
                        }, form =>
                        {
                            picker = (SearchMails)form;
                            // InvokeRequired is false only on the thread that created the picker,
                            // so this records whether the window's thread opened it.
                            onWindowThread = !picker.InvokeRequired;
                            shown = Support.Get<ListView>(picker, "listMail").Items.Cast<ListViewItem>().Select(i => i.Text + "|" + i.SubItems[1].Text).ToList();
                            // BeginInvoke queues the click, so it runs on the picker's thread
                            // after this handler returns rather than inside it.
                            picker.BeginInvoke(new Action(Support.Get<Button>(picker, "btnBrowse").PerformClick));
                        }, box =>
                        {
                            // The box is closed first. The tick and the second click are queued as
                            // one step, so the click always sees the tick.
                            box.Close();
                            picker.BeginInvoke(new Action(() =>
                            {
                                Support.Get<CheckBox>(picker, "chkBoxMigrateAll").Checked = true;
                                Support.Get<Button>(picker, "btnBrowse").PerformClick();
                            }));
                        });
                        // The picker keeps the tenant's order and shows each user as name and
                        // address.
                        Assert.Equal(new[] { "Administrator|admin@example.com", "Alice Smith|alice.smith@example.com", "Bob Jones|bob.jones@example.com", "Carol White|carol.white@example.com" }, shown);
                        Assert.Equal(new[] { App.Strings.StringTable.GetString1499() }, warnings);
                        Assert.True(onWindowThread);

                        // Folder names (in the order the scan found them) are matched to addresses: as they are, ignoring
                        // case, or cut at a dot.
                        string[] Rows() => grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "|" + r.Cells[1].Value).OrderBy(r => r, StringComparer.Ordinal).ToArray();
                        // Ordinal order puts "BOB" first because upper-case letters sort before
                        // lower-case ones. An unmatched folder shows the prompt instead of an
                        // address.
                        Assert.Equal(new[] { "BOB|bob.jones@example.com", "alice.smith|alice.smith@example.com", "carol.archive|carol.white@example.com", "zed|Select target mailbox" }, Rows());

                        // The column menu puts the picked address into the clicked row.
                        int zed = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "zed").Index;
                        // Clicking column 2 opens the menu. The picked address is written into
                        // column 1 of the same row.
                        Support.Call(window, "OnResultCellClick", grid, new DataGridViewCellEventArgs(2, zed));
                        ContextMenuStrip menu = Support.Get<ContextMenuStrip>(window, "gridContextMenu");
                        menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "bob.jones@example.com").PerformClick();
                        Assert.Equal("bob.jones@example.com", grid.Rows[zed].Cells[1].Value);

                        // Validate takes each row's mailbox and runs the conversion worker to its end.
                        List<string> finished = Support.Answering(() =>
                        {
                            Support.Get<Button>(window, "validateButton").PerformClick();
                            Thread worker = Support.Get<Thread>(window, "workerThread");
                            // The worker thread is polled until it ends. This wait is given a
                            // larger value than the grid wait above.
                            Support.Until(() => !worker.IsAlive, 120);
                        });
                        // The addresses taken are column 1 in row order, so the one picked by hand
                        // for "zed" is among them.
                        Assert.Equal(grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value), Support.Get<List<string>>(window, "MailboxAddresses"));
                        Assert.StartsWith(App.Strings.StringTable.StringAt581(), finished[0]);

                        // Each folder's messages, contacts and appointments are in its owner's mailbox, under the run's folder.
                        GraphServiceClient reader = server.Reader();
                        string run = Support.Get<string>(window, "CurrentTargetName");
                        // Walks a path of display names down from the mailbox's top folder. Single
                        // throws when a name is missing or appears twice at one level.
                        string Folder(string user, params string[] path) => path.Aggregate("msgfolderroot", (id, name) =>
                            reader.Users[user].MailFolders[id].ChildFolders.GetAsync().Result.Value.Single(f => f.DisplayName == name).Id);
                        string alice = "alice.smith@example.com";
                        // The path is the run's folder, then the owner folder, the store file's
                        // name without ".db", the account, and the source folder.
                        string inbox = Folder(alice, run, "alice.smith", "sample", "alice@example.com", "Inbox");
                        Assert.Equal(new[] { "Meeting agenda", "Welcome to the team" }, reader.Users[alice].MailFolders[inbox].Messages.GetAsync().Result.Value.Select(m => m.Subject).OrderBy(n => n));
                        // Contact folders and calendars are not nested. The same path joined with
                        // '/' is the name of a single folder.
                        string contacts = reader.Users[alice].ContactFolders.GetAsync().Result.Value.Single(f => f.DisplayName == run + "/alice.smith/sample/alice@example.com/Contacts").Id;
                        Assert.Equal(new[] { "Carol Smith", "Jürgen Müller" }, reader.Users[alice].ContactFolders[contacts].Contacts.GetAsync().Result.Value.Select(c => c.DisplayName).OrderBy(n => n));
                        string calendar = reader.Users[alice].Calendars.GetAsync().Result.Value.Single(c => c.Name == run + "/alice.smith/sample/alice@example.com/Calendar").Id;
                        Assert.Equal("Project meeting", reader.Users[alice].Calendars[calendar].Events.GetAsync().Result.Value.Single().Subject);
                        // "zed" was mapped to Bob by hand, so its store lands in Bob's mailbox
                        // under its own folder name.
                        string old = Folder("bob.jones@example.com", run, "zed", "sample", "bob@example.org", "Archive", "Old");
                        Assert.Equal("Old notes", reader.Users["bob.jones@example.com"].MailFolders[old].Messages.GetAsync().Result.Value.Single().Subject);
                    });
                }
            });
        }

        [Fact]
        public void SignedInUserUploadMergesIntoTheMailboxsDefaultFolders()
        {
            // Mode 23 with advanced settings signs in silently as the machine's signed-in user; "Admin Account" ticked
            // for mode 25 does not carry over.
            void Options(MainWindow window)
            {
                // Impersonation is ticked while mode 25 is selected, and then the mode is
                // switched. This checks that the tick does not carry into mode 23.
                Support.Get<ComboBox>(window, "formatComboBox").SelectedIndex = 25;
                Support.Get<CheckBox>(window, "ImpersonateUsersCheckBox").Checked = true;
                Support.Get<ComboBox>(window, "formatComboBox").SelectedIndex = 23;
                Support.Get<CheckBox>(window, "chxAdvanceSetting").Checked = true;
                Support.Get<CheckBox>(window, "MergeIntoSingleFolderCheckBox").Checked = true;
                // The user box names the mailbox to fill. It is the same address as the signed-in
                // user set below.
                Support.Get<TextBox>(window, "userNameBox").Text = "carol.white@example.com";
            }
            Support.InFolder(root =>
            {
                using (var server = new GraphServer(Users))
                {
                    // With nobody signed in on the machine, no token comes.
                    Assert.Equal(new[] { App.Strings.StringTable.GetString1599() }, Support.Convert(root, 23, Options));
                    // The variable is process-wide, so finally clears it to keep later tests from
                    // seeing a signed-in user.
                    Environment.SetEnvironmentVariable("WELNELIX_SIGNIN_USER", "carol.white@example.com");
                    try
                    {
                        Assert.StartsWith(App.Strings.StringTable.StringAt581(), Support.Convert(root, 23, Options).Single());
                    }
                    finally
                    {
                        Environment.SetEnvironmentVariable("WELNELIX_SIGNIN_USER", null);
                    }

                    // Standard folders of both accounts (and their subfolders) land in the mailbox's own; others under its top.
                    var mailbox = server.Reader().Users["carol.white@example.com"];
                    // Ordinal order keeps the expected arrays independent of culture.
                    string[] Subjects(string folder) => mailbox.MailFolders[folder].Messages.GetAsync().Result.Value.Select(m => m.Subject).OrderBy(n => n, StringComparer.Ordinal).ToArray();
                    string Child(string folder, string name) => mailbox.MailFolders[folder].ChildFolders.GetAsync().Result.Value.Single(f => f.DisplayName == name).Id;
                    // Both accounts' inboxes merge into the one inbox. "Newsletter March" comes
                    // from the second account.
                    Assert.Equal(new[] { "Meeting agenda", "Newsletter March", "Welcome to the team" }, Subjects("inbox"));
                    // Subfolders of a standard folder keep their tree under the mailbox's inbox.
                    Assert.Equal(new[] { "Budget 2024" }, Subjects(Child(Child("inbox", "Projects"), "2024")));
                    Assert.Equal(new[] { "Re: Welcome to the team" }, Subjects("sentitems"));
                    // A non-standard folder sits under a top folder named after its account.
                    Assert.Equal(new[] { "Old notes" }, Subjects(Child(Child(Child("msgfolderroot", "bob@example.org"), "Archive"), "Old")));
                    // Contacts and appointments go into the mailbox's default contacts and
                    // calendar, not into new folders.
                    Assert.Equal(new[] { "Carol Smith", "Jürgen Müller" }, mailbox.Contacts.GetAsync().Result.Value.Select(c => c.DisplayName).OrderBy(n => n, StringComparer.Ordinal));
                    Assert.Equal("Project meeting", mailbox.Calendar.Events.GetAsync().Result.Value.Single().Subject);
                }
            });
        }

        /// <summary>
        /// Opens the window with "impersonate users" ticked and the program's Graph client signed in as the application,
        /// as the mode 25 admin sign-in leaves them, and hands the test the window, a reader of the stand-in and a log file.
        /// </summary>
        private static void WithAdminGraph(Action<MainWindow, GraphServiceClient, string> test)
        {
            using (var server = new GraphServer(Users))
            {
                Support.InFolder(folder => Support.WithWindow(window =>
                {
                    Support.Get<CheckBox>(window, "ImpersonateUsersCheckBox").Checked = true;
                    // graphClientTarget is static, so each test sets it here instead of relying on
                    // a value left by an earlier test.
                    MainWindow.Constants.graphClientTarget = server.Reader();
                    // The log path is inside the temporary folder. The file itself is not created
                    // here.
                    test(window, server.Reader(), Path.Combine(folder, "log.txt"));
                }));
            }
        }

        /// <summary>Runs one of the window's async Graph builders off the UI thread, as the conversion worker does.</summary>
        private static T Run<T>(Func<Task<T>> builder) => Task.Run(builder).GetAwaiter().GetResult();

        /// <summary>
        /// The MIME texts below are written with bare LF line ends. They are turned into CRLF,
        /// which MIME headers and boundaries use.
        /// </summary>
        private static Aspose.Email.MailMessage Message(string mime) => Aspose.Email.MailMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(mime.Replace("\n", "\r\n"))));

        [Fact]
        public void GraphMessageBuildersUploadBodiesRecipientsAttachmentsAndInlineImages()
        {
            WithAdminGraph((window, reader, log) =>
            {
                // An HTML part links an inline image by "cid:chart@report", and a PDF sits beside
                // it as a plain attachment, so both attachment kinds are covered.
                var html = Message(@"From: Dave Brown <dave@partner.example>
To: Alice Smith <alice.smith@example.com>, bob.jones@example.com
Cc: Carol White <carol.white@example.com>
Bcc: admin@example.com
Reply-To: replies@partner.example
Subject: Quarterly report
Date: Tue, 05 Mar 2024 07:04:09 +0000
MIME-Version: 1.0
Content-Type: multipart/mixed; boundary=""outer""

--outer
Content-Type: multipart/related; boundary=""rel""

--rel
Content-Type: text/html; charset=utf-8

<html><body><p>See the chart</p><img src=""cid:chart@report""></body></html>
--rel
Content-Type: image/png; name=""chart.png""
Content-Disposition: inline; filename=""chart.png""
Content-ID: <chart@report>
Content-Transfer-Encoding: base64

iVBORw0KGgo=
--rel--
--outer
Content-Type: application/pdf; name=""report.pdf""
Content-Disposition: attachment; filename=""report.pdf""
Content-Transfer-Encoding: base64

JVBERi0xLjQ=
--outer--
");
                // The boolean sets the read flag: true here gives IsRead true, and false in the
                // plain-text upload below gives IsRead false.
                Message created = Run(() => window.TransformToOffice365MailAsync(html, MainWindow.Constants.graphClientTarget, "inbox", true, "alice.smith@example.com", "", log));
                Assert.NotNull(created);

                Message stored = reader.Users["alice.smith@example.com"].MailFolders["inbox"].Messages[created.Id].GetAsync().Result;
                Assert.Equal("Quarterly report", stored.Subject);
                Assert.Equal(BodyType.Html, stored.Body.ContentType);
                // The body keeps its cid reference, so the image must stay an inline attachment
                // carrying that content id.
                Assert.Contains("cid:chart@report", stored.Body.Content);
                Assert.True(stored.IsRead);
                Assert.Equal(new[] { "alice.smith@example.com", "bob.jones@example.com" }, stored.ToRecipients.Select(r => r.EmailAddress.Address));
                Assert.Equal("Alice Smith", stored.ToRecipients[0].EmailAddress.Name);
                Assert.Equal("carol.white@example.com", stored.CcRecipients.Single().EmailAddress.Address);
                Assert.Equal("admin@example.com", stored.BccRecipients.Single().EmailAddress.Address);
                Assert.Equal("replies@partner.example", stored.ReplyTo.Single().EmailAddress.Address);
                Assert.Equal("Dave Brown", stored.From.EmailAddress.Name);
                // The parsed Date is posted as property SystemTime 0x0E06 in this pattern, with no
                // offset.
                Assert.Equal(html.Date.ToString("yyyy-MM-dd'T'HH:mm:ss"), stored.SingleValueExtendedProperties.Single(p => p.Id == "SystemTime 0x0E06").Value);

                List<Microsoft.Graph.Models.Attachment> attachments = reader.Users["alice.smith@example.com"].Messages[created.Id].Attachments.GetAsync().Result.Value;
                var report = (FileAttachment)attachments.Single(a => a.Name == "report.pdf");
                Assert.False(report.IsInline);
                Assert.Equal(Convert.FromBase64String("JVBERi0xLjQ="), report.ContentBytes);
                var chart = (FileAttachment)attachments.Single(a => a.Name == "chart.png");
                Assert.True(chart.IsInline);
                // The content id may come back inside angle brackets, so they are trimmed before
                // comparing.
                Assert.Equal("chart@report", chart.ContentId.Trim('<', '>'));
                Assert.Equal(Convert.FromBase64String("iVBORw0KGgo="), chart.ContentBytes);

                // The other builder: a plain-text body stays text, and an attached message gets its .eml name.
                var plain = Message(@"From: bob.jones@example.com
To: carol.white@example.com
Subject: Notes
Date: Wed, 06 Mar 2024 10:00:00 +0000
MIME-Version: 1.0
Content-Type: multipart/mixed; boundary=""b""

--b
Content-Type: text/plain; charset=utf-8

Plain notes
--b
Content-Type: message/rfc822; name=""forwarded""
Content-Disposition: attachment; filename=""forwarded""

From: x@example.com
Subject: inner

inner body
--b--
");
                // The method is private and is called through reflection, so its Task<Message>
                // comes back as object and is cast.
                Message uploaded = Run(() => (Task<Message>)Support.Call(window, "UploadIMAPMessageAsync", "carol.white@example.com", plain, "inbox", MainWindow.Constants.graphClientTarget, false, "", log));
                Message plainStored = reader.Users["carol.white@example.com"].Messages[uploaded.Id].GetAsync().Result;
                Assert.Equal(BodyType.Text, plainStored.Body.ContentType);
                Assert.Equal("Plain notes", plainStored.Body.Content.Trim());
                Assert.False(plainStored.IsRead);
                // An attached message named "forwarded" gets ".eml" appended.
                Assert.Equal("forwarded.eml", reader.Users["carol.white@example.com"].Messages[uploaded.Id].Attachments.GetAsync().Result.Value.Single().Name);
                // With the read argument false, property 0x0E07 is posted as "0".
                Assert.Equal("0", plainStored.SingleValueExtendedProperties.Single(p => p.Id == "Integer 0x0E07").Value);

                // The single-message builders: the sender's bare address, and an attachment without a content id by its name.
                string folder = Path.GetDirectoryName(log);
                // Both builders get the same HTML message and take a folder, not a file, as their
                // last argument. The chart has a content id and is not among the listed
                // attachments.
                foreach (Func<Task<Message>> build in new Func<Task<Message>>[] {
                    () => window.CreateGraphMessageDraft(MainWindow.Constants.graphClientTarget, html, "inbox", true, "bob.jones@example.com", "bob", folder),
                    () => window.CreateGraphMessage(MainWindow.Constants.graphClientTarget, html, "inbox", true, "bob.jones@example.com", "bob", folder) })
                {
                    var made = reader.Users["bob.jones@example.com"].Messages[Run(build).Id];
                    Assert.Equal("dave@partner.example", made.GetAsync().Result.From.EmailAddress.Address);
                    Assert.Equal(new[] { "report.pdf" }, made.Attachments.GetAsync().Result.Value.Select(a => a.Name));
                }

                // A message without a sender is not taken, and the log says why; a lapsed sign-in is renewed and the post repeated.
                Assert.Null(Run(() => window.TransformToOffice365MailAsync(Message("To: carol.white@example.com\nSubject: Draft\n\nbody\n"), MainWindow.Constants.graphClientTarget, "drafts", false, "carol.white@example.com", "", folder)));
                Assert.Contains(App.Strings.StringTable.GetString1575(), File.ReadAllText(Path.Combine(folder, "ConversionLog.txt")));
                // This client's token has lapsed. The builder must renew the sign-in and repeat
                // the post to return a message.
                MainWindow.Constants.graphClientTarget = StandIn.GraphEndpoint.Client(new GraphServer.Token("standin.lapsed"));
                Assert.NotNull(Run(() => window.TransformToOffice365MailAsync(plain, MainWindow.Constants.graphClientTarget, "inbox", true, "carol.white@example.com", "", log)));
            });
        }

        [Fact]
        public void ContactFolderAndContactBuildersCreateTheContactWithItsFields()
        {
            WithAdminGraph((window, reader, log) =>
            {
                var item = new MapiContact();
                item.NameInfo.GivenName = "Erin";
                item.NameInfo.Surname = "Miller";
                item.NameInfo.DisplayName = "Erin Miller";
                item.NameInfo.FileUnder = "Miller, Erin";
                item.ElectronicAddresses.Email1 = new MapiElectronicAddress("Erin", "erin@partner.example", "Erin");
                // Email2 has an empty address type. Below, it is stored with an empty address and
                // keeps its name.
                item.ElectronicAddresses.Email2 = new MapiElectronicAddress("Erin home", "erin@home.example", "Erin home") { AddressType = "" };
                item.Telephones.BusinessTelephoneNumber = "+1 555 0100";
                item.Telephones.Business2TelephoneNumber = "+1 555 0101";
                // An empty number is left out, so HomePhones is empty rather than holding "".
                item.Telephones.HomeTelephoneNumber = "";
                item.Telephones.MobileTelephoneNumber = "+1 555 0199";
                item.PhysicalAddresses.WorkAddress.Street = "1 Main St";
                item.PhysicalAddresses.WorkAddress.City = "Springfield";
                item.PhysicalAddresses.WorkAddress.Country = "US";
                item.ProfessionalInfo.CompanyName = "Partner Inc";
                item.ProfessionalInfo.Title = "Buyer";
                item.PersonalInfo.Children = new[] { "Sam", "Kim" };
                item.PersonalInfo.InstantMessagingAddress = "erin@im.example";
                item.Categories = new[] { "Customers" };

                // The contact folder is made once; looking it up ignores case, and a sign-in that has lapsed in
                // between is renewed with the admin sign-in.
                string folderId = Task.Run(() => window.CreateContactFolder("Friends", log, "bob.jones@example.com", "")).Result;
                MainWindow.Constants.graphClientTarget = StandIn.GraphEndpoint.Client(new GraphServer.Token("standin.lapsed"));
                // The lookup uses lower-case "friends" on the lapsed client and still finds the
                // folder made above.
                Assert.Equal(folderId, Task.Run(() => window.FindContactFolderOut("friends", App.Strings.StringTable.RootDir(), log, "bob.jones@example.com", "")).Result.Id);
                // Looking up the original name returns the same id, so no second folder is made.
                Assert.Equal(folderId, window.GetContactFolderID("Friends", "", log, "bob.jones@example.com"));

                // Private method, called through reflection. The contact is posted into the folder
                // found above.
                Contact created = Run(() => (Task<Contact>)Support.Call(window, "CreateTargetContactAsync", item, folderId, false, "", false, "bob.jones@example.com"));
                Contact stored = reader.Users["bob.jones@example.com"].ContactFolders[folderId].Contacts[created.Id].GetAsync().Result;
                Assert.Equal("Erin", stored.GivenName);
                Assert.Equal("Miller", stored.Surname);
                Assert.Equal("Erin Miller", stored.DisplayName);
                Assert.Equal("Miller, Erin", stored.FileAs);
                // An address without its address type keeps only its name.
                Assert.Equal(new[] { "erin@partner.example", "" }, stored.EmailAddresses.Select(a => a.Address));
                Assert.Equal(new[] { "Erin", "Erin home" }, stored.EmailAddresses.Select(a => a.Name));
                // Both business numbers are kept, in their order.
                Assert.Equal(new[] { "+1 555 0100", "+1 555 0101" }, stored.BusinessPhones);
                Assert.Empty(stored.HomePhones);
                Assert.Equal("+1 555 0199", stored.MobilePhone);
                Assert.Equal("Springfield", stored.BusinessAddress.City);
                Assert.Equal("US", stored.BusinessAddress.CountryOrRegion);
                Assert.Equal("Partner Inc", stored.CompanyName);
                Assert.Equal("Buyer", stored.Title);
                Assert.Equal(new[] { "Sam", "Kim" }, stored.Children);
                Assert.Equal(new[] { "erin@im.example" }, stored.ImAddresses);
                Assert.Equal(new[] { "Customers" }, stored.Categories);
            });
        }

        [Fact]
        public void CalendarBuildersPostTheEventWithItsRecurrenceOrganizerAndAttachments()
        {
            WithAdminGraph((window, reader, log) =>
            {
                // The ICS has no ORGANIZER, so the organizer is taken from this default address.
                Support.Set(window, "defaultOrganizerAddress", "alice.smith@example.com");
                // DTSTART and DTEND carry no time zone, and the stored times keep the same
                // wall-clock values. The RRULE means every second week on Monday and Wednesday,
                // ten times.
                string ics = "BEGIN:VCALENDAR\r\nBEGIN:VEVENT\r\nSUMMARY:Team sync\r\nLOCATION:Room 1\r\nDESCRIPTION:<p>Agenda</p>\r\n" +
                    "DTSTART:20240304T090000\r\nDTEND:20240304T100000\r\nRRULE:FREQ=WEEKLY;INTERVAL=2;BYDAY=MO,WE;COUNT=10\r\n" +
                    "ATTACH;FMTTYPE=text/plain;ENCODING=BASE64;VALUE=BINARY;X-FILENAME=minutes.txt:" + Convert.ToBase64String(Encoding.UTF8.GetBytes("minutes")) + "\r\n" +
                    "END:VEVENT\r\nEND:VCALENDAR\r\n";
                var appointment = MapiCalendar.FromIcs(new MemoryStream(Encoding.UTF8.GetBytes(ics)));

                Event graphEvent = window.ConvertMapiCalendarToGraphEvent(appointment);
                string calendarId = reader.Users["alice.smith@example.com"].Calendar.GetAsync().Result.Id;
                // Merging takes the mailbox's own calendar, also after a lapsed sign-in is renewed.
                Support.Get<CheckBox>(window, "MergeIntoSingleFolderCheckBox").Checked = true;
                MainWindow.Constants.graphClientTarget = StandIn.GraphEndpoint.Client(new GraphServer.Token("standin.lapsed"));
                Assert.Equal(calendarId, window.CreateCalendarFolder("Team", log, "alice.smith@example.com", ""));
                Event posted = Run(() => (Task<Event>)Support.Call(window, "PostCalendarEventAsync", graphEvent, "", "alice.smith@example.com", calendarId, log));
                Assert.NotNull(posted);
                // Attachments are posted separately, once the event has an id.
                Assert.NotNull(Run(() => (Task<Microsoft.Graph.Models.Attachment>)Support.Call(window, "PostEventAttachmentsAsync", appointment, "", posted.Id, "alice.smith@example.com", calendarId, log)));

                Event stored = reader.Users["alice.smith@example.com"].Calendars[calendarId].Events[posted.Id].GetAsync().Result;
                Assert.Equal("Team sync", stored.Subject);
                Assert.Equal("2024-03-04T09:00:00", stored.Start.DateTime);
                Assert.Equal("2024-03-04T10:00:00", stored.End.DateTime);
                Assert.Equal(BodyType.Html, stored.Body.ContentType);
                Assert.Equal("alice.smith@example.com", stored.Organizer.EmailAddress.Address);
                Assert.Equal(RecurrencePatternType.Weekly, stored.Recurrence.Pattern.Type);
                Assert.Equal(2, stored.Recurrence.Pattern.Interval);
                Assert.Equal(new DayOfWeekObject?[] { DayOfWeekObject.Monday, DayOfWeekObject.Wednesday }, stored.Recurrence.Pattern.DaysOfWeek);
                Assert.Equal(RecurrenceRangeType.Numbered, stored.Recurrence.Range.Type);
                Assert.Equal(10, stored.Recurrence.Range.NumberOfOccurrences);
                // The range starts on the date part of DTSTART.
                Assert.Equal("2024-03-04", stored.Recurrence.Range.StartDate.ToString());
                var minutes = (FileAttachment)reader.Users["alice.smith@example.com"].Events[posted.Id].Attachments.GetAsync().Result.Value.Single();
                Assert.Equal("minutes.txt", minutes.Name);
                Assert.Equal(Encoding.UTF8.GetBytes("minutes"), minutes.ContentBytes);

                // The last Friday of every month until a date; an appointment without a pattern has no recurrence.
                appointment.Recurrence.RecurrencePattern = new MapiCalendarRecurrencePattern
                {
                    PatternType = MapiCalendarRecurrencePatternType.MonthNth,
                    WeekDays = MapiCalendarDayOfWeek.Friday,
                    Position = -1,
                    EndType = MapiCalendarRecurrenceEndType.EndAfterDate,
                    EndDate = new DateTime(2024, 12, 31)
                };
                PatternedRecurrence monthly = window.ConvertMapiCalendarToGraphEvent(appointment).Recurrence;
                Assert.Equal(RecurrencePatternType.RelativeMonthly, monthly.Pattern.Type);
                Assert.Equal(WeekIndex.Last, monthly.Pattern.Index);
                Assert.Equal(new DayOfWeekObject?[] { DayOfWeekObject.Friday }, monthly.Pattern.DaysOfWeek);
                Assert.Equal(RecurrenceRangeType.EndDate, monthly.Range.Type);
                Assert.Equal("2024-12-31", monthly.Range.EndDate.ToString());
                // With Recurrence null, the other fields still convert.
                appointment.Recurrence = null;
                Event single = window.ConvertMapiCalendarToGraphEvent(appointment);
                Assert.Null(single.Recurrence);
                Assert.Equal("Team sync", single.Subject);
            });
        }
    }
}
