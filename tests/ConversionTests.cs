using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using App.Strings;
using Microsoft.Data.Sqlite;
using MimeKit;
using Xunit;

namespace WelneLix.Tests
{
    public class ConversionTests
    {
        /// <summary>
        /// Relative to the test folder: the store 'sample', then the account, then the folder.
        /// </summary>
        private const string Inbox = "out/sample/alice@example.com/Inbox/";

        [Theory]
        [InlineData(1, ".msg")]
        [InlineData(2, ".eml")]
        [InlineData(3, ".emlx")]
        [InlineData(17, "")]
        public void MessageFilesKeepTheFolderTreeAndTheWholeMessage(int mode, string extension)
        {
            Support.InFolder(root =>
            {
                List<string> texts = Support.Convert(root, mode);

                Assert.Equal(StringTable.StringAt581() + StringTable.StringAt582() + Path.Combine(root, "out"), texts[0]);
                // Mode 17 puts each folder's messages in a cur subfolder, and the files have no
                // extension.
                string folder = Path.Combine(root, Inbox + (mode == 17 ? "cur/" : ""));
                string file = folder + "Meeting agenda_4.3.2024" + extension;
                // Inbox holds exactly its two own messages; the Projects/2024 message stays in its
                // own folder.
                Assert.Equal(new[] { file, folder + "Welcome to the team_1.3.2024" + extension }, Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal));
                Assert.True(File.Exists(Path.Combine(root, "out/sample/alice@example.com/Inbox/Projects/2024" + (mode == 17 ? "/cur" : "") + "/Budget 2024_15.1.2024" + extension)));
                // An empty folder is still created, and the log counts 0 of 0 for it.
                Assert.Empty(Directory.GetFiles(Path.Combine(root, "out/sample/alice@example.com/Drafts"), "*", SearchOption.AllDirectories));
                Assert.Contains(@"sample\alice@example.com\Drafts: 0 of 0 items converted", File.ReadAllText(Path.Combine(root, "ConversionLog.txt")));
                Assert.True(File.Exists(Path.Combine(root, "out/sample/alice@example.com/Contacts" + (mode == 17 ? "/cur" : "") + "/Carol Smith.vcf")));

                byte[] bytes = File.ReadAllBytes(file);
                if (mode == 1)
                {
                    // An Outlook message is a compound file; its texts are kept as UTF-16.
                    Assert.Equal(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 }, bytes.Take(4));
                    // UTF-16 text may start at an odd byte, so the bytes are decoded at both
                    // alignments and joined; each part may be found in either.
                    string unicode = Encoding.Unicode.GetString(bytes) + Encoding.Unicode.GetString(bytes, 1, bytes.Length - 1);
                    foreach (string part in new[] { "Meeting agenda", "carol@example.com", "the agenda is attached.", "agenda.txt" })
                        Assert.Contains(part, unicode);
                    // The attachment's content is stored as single-byte text.
                    Assert.Contains("1. Budget", Encoding.ASCII.GetString(bytes));
                    return;
                }
                int skip = 0;
                if (mode == 3)
                {
                    // An Apple Mail message: the MIME text's length, the text, then the property list.
                    string head = Encoding.ASCII.GetString(bytes, 0, 12).Split('\n')[0];
                    skip = head.Length + 1;
                    Assert.Contains("<key>date-received</key>", Encoding.UTF8.GetString(bytes, skip + int.Parse(head), bytes.Length - skip - int.Parse(head)));
                }
                // Starting at skip keeps the length line from being read as a header.
                MimeMessage message = MimeMessage.Load(new MemoryStream(bytes, skip, bytes.Length - skip));
                Assert.Equal("Meeting agenda", message.Subject);
                Assert.Equal("carol@example.com", message.From.Mailboxes.Single().Address);
                // The day.month.year in the file name comes from this date.
                Assert.Equal(new DateTimeOffset(2024, 3, 4, 14, 30, 0, TimeSpan.Zero), message.Date);
                Assert.Contains("the agenda is attached.", message.TextBody);
                // Exactly one attachment is expected.
                MimePart attachment = message.Attachments.OfType<MimePart>().Single();
                Assert.Equal("agenda.txt", attachment.FileName);
                using (StreamReader reader = new StreamReader(attachment.Content.Open()))
                    Assert.StartsWith("1. Budget", reader.ReadToEnd());
            });
        }

        /// <summary>The text a document file shows.</summary>
        private static string DocumentText(string file)
        {
            // Returns the HTML body for .mhtml, the paragraph texts for .odt and .docx, and the
            // file's own text for the others.
            switch (Path.GetExtension(file))
            {
                case ".mhtml":
                    return MimeMessage.Load(file).HtmlBody;
                case ".odt":
                case ".docx":
                    // Matching the local name 'p' covers text:p in ODT and w:p in DOCX without
                    // naming either namespace.
                    using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.OpenRead(file))
                    using (Stream content = zip.GetEntry(file.EndsWith(".odt") ? "content.xml" : "word/document.xml").Open())
                        return string.Join("\n", System.Xml.Linq.XDocument.Load(content).Descendants().Where(e => e.Name.LocalName == "p").Select(e => e.Value));
                default:
                    return File.ReadAllText(file);
            }
        }

        [Theory]
        [InlineData(4, ".txt")]
        [InlineData(6, ".html")]
        [InlineData(7, ".mhtml")]
        [InlineData(8, ".odt")]
        [InlineData(9, ".rtf")]
        [InlineData(10, ".docx")]
        [InlineData(14, ".pdf")]
        public void DocumentsShowTheMessageAndItsAttachmentIsSavedBeside(int mode, string extension)
        {
            Support.InFolder(root =>
            {
                Support.Convert(root, mode);
                // Attachments go to the one folder created under desktop, in a folder named after
                // their message.
                string desktop = Directory.GetDirectories(root + "/desktop").Single();

                string file = Path.Combine(root, Inbox + "Meeting agenda_4.3.2024" + extension);
                string attachment = desktop + "/sample/alice@example.com/Inbox/Meeting agenda_4.3.2024/agenda.txt";
                Assert.StartsWith("1. Budget", File.ReadAllText(attachment));
                string newsletter = Path.Combine(root, "out/sample/bob@example.org/Inbox/Newsletter March_2.3.2024" + extension);
                if (mode == 14)
                {
                    // PDF text is not read; only the title and page count are checked.
                    using (PdfSharpCore.Pdf.PdfDocument pdf = PdfSharpCore.Pdf.IO.PdfReader.Open(file, PdfSharpCore.Pdf.IO.PdfDocumentOpenMode.ReadOnly))
                    {
                        Assert.Equal("Meeting agenda", pdf.Info.Title);
                        Assert.True(pdf.PageCount >= 1);
                    }
                    Assert.True(File.Exists(newsletter));
                    return;
                }
                string text = DocumentText(file);
                if (mode == 9)
                    text = text.Replace("{\\b ", "").Replace("} ", " ").Replace("\\par", "");
                foreach (string part in new[] { "Meeting agenda", "Carol Smith", "carol@example.com", "Monday, March 4, 2024 2:30 PM", "is attached.", "agenda.txt" })
                    Assert.Contains(part, text);

                // A message with only a HTML body: the HTML formats keep its markup, the others show its text.
                string news = DocumentText(newsletter);
                Assert.Contains(mode == 6 || mode == 7 ? "<p>Spring is here.</p>" : "Spring is here.", news);
                if (mode != 6 && mode != 7)
                    Assert.DoesNotContain("<", news.Replace("<news@example.net>", "").Replace("<bob@example.org>", "").Replace("<?xml", ""));
            });
        }

        /// <summary>The records of a CSV text, each as its fields (quoted fields may hold commas and line breaks).</summary>
        private static List<List<string>> CsvRecords(string text)
        {
            // A field is added only at a comma, and a record only at a line break outside quotes.
            // So each record holds the fields before its line's last comma, and text after the
            // last line break is not returned.
            List<List<string>> records = new List<List<string>>();
            List<string> record = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            char previous = '\0';
            foreach (char c in text)
            {
                // "a""b" reads as a"b: the second quote closes the field, and the third appends a
                // quote and reopens it.
                if (c == '"')
                {
                    // A doubled quote in a quoted field is one quote of its text.
                    if (!quoted && previous == '"')
                        field.Append(c);
                    quoted = !quoted;
                }
                else if (c == ',' && !quoted)
                {
                    record.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\n' && !quoted)
                {
                    records.Add(record);
                    record = new List<string>();
                }
                else if (c != '\r' || quoted)
                    field.Append(c);
                previous = c;
            }
            return records;
        }

        [Fact]
        public void FolderFilesHoldTheirFoldersItems()
        {
            Support.InFolder(root =>
            {
                // MBOX: a file per folder beside the folder of its subfolders, read back as ScanMboxFile reads one.
                Support.Convert(root + "/mbox", 5);
                List<string> subjects = new List<string>();
                using (FileStream stream = File.OpenRead(root + "/mbox/out/sample/alice@example.com/Inbox.mbox"))
                {
                    var reader = new Aspose.Email.Storage.Mbox.MboxrdStorageReader(stream, new Aspose.Email.Storage.Mbox.MboxLoadOptions());
                    for (Aspose.Email.MailMessage m = reader.ReadNextMessage(); m != null; m = reader.ReadNextMessage())
                        subjects.Add(m.Subject + "|" + m.Attachments.Count);
                }
                // Messages come in store order, each with its attachment count: only the second
                // has an attachment.
                Assert.Equal(new[] { "Welcome to the team|0", "Meeting agenda|1" }, subjects);
                Assert.True(File.Exists(root + "/mbox/out/sample/alice@example.com/Inbox/Projects/2024.mbox"));
                // An empty folder still gets its mbox file, of length 0.
                Assert.Equal(0, new FileInfo(root + "/mbox/out/sample/alice@example.com/Drafts.mbox").Length);

                // CSV in the encoding picked: one row per item, 8 columns for a message, 12 for an appointment, 78 for a contact.
                // A message's subject, a contact's note and an appointment's subject hold quotes (and a comma).
                IList<StandIn.SampleStore.Item> items = StandIn.SampleStore.Write(root + "/csv/source/sample.db");
                // Pooling=False makes sure no pooled connection keeps the database file open once
                // the block ends.
                using (SqliteConnection conn = new SqliteConnection("Data Source=" + root + "/csv/source/sample.db;Pooling=False"))
                {
                    conn.Open();
                    // In the vCard the comma is escaped as '\,'; the CSV field must show it plain.
                    foreach (var (id, from, to) in new[] { (1, "Subject: Welcome to the team", "Subject: Welcome to the \"team\""),
                        (6, "END:VCARD", "NOTE:Met at the \"Spring\\, 2024\" fair\r\nEND:VCARD"), (8, "SUMMARY:Project meeting", "SUMMARY:Project \"Q2\" meeting") })
                    {
                        SqliteCommand update = new SqliteCommand("UPDATE Bodies SET Body = @body WHERE MessageID = @id", conn);
                        update.Parameters.AddWithValue("@body", items[id - 1].Text.Replace(from, to));
                        update.Parameters.AddWithValue("@id", id);
                        update.ExecuteNonQuery();
                    }
                }
                // Encoding 1 writes UTF-16 little-endian with the byte order mark FF FE.
                Support.Convert(root + "/csv", 12, window => Support.Get<ComboBox>(window, "encodingComboBox").SelectedIndex = 1);
                byte[] inbox = File.ReadAllBytes(root + "/csv/out/sample/alice@example.com/Inbox.csv");
                Assert.Equal(new byte[] { 0xFF, 0xFE }, inbox.Take(2));
                List<List<string>> rows = CsvRecords(Encoding.Unicode.GetString(inbox, 2, inbox.Length - 2));
                // There is no header row: the Inbox's two messages give two rows.
                Assert.Equal(new[] { 8, 8 }, rows.Select(r => r.Count));
                // Column 6 lists the attachment names, each ended by ';'. Column 7 is the folder
                // they were saved to, with '\' separators.
                Assert.Equal(new[] { "Meeting agenda", "carol@example.com", "Alice Jones", "", "agenda.txt;" }, new[] { rows[1][1], rows[1][3], rows[1][4], rows[1][5], rows[1][6] });
                Assert.Equal("Welcome to the \"team\"", rows[0][1]);
                Assert.StartsWith("1. Budget", File.ReadAllText(rows[1][7].Replace('\\', '/') + "/agenda.txt"));
                List<List<string>> calendar = CsvRecords(File.ReadAllText(root + "/csv/out/sample/alice@example.com/Calendar.csv", Encoding.Unicode));
                Assert.Equal(new[] { 12 }, calendar.Select(r => r.Count));
                Assert.Equal("Project \"Q2\" meeting", calendar[0][0]);
                List<List<string>> contacts = CsvRecords(File.ReadAllText(root + "/csv/out/sample/alice@example.com/Contacts.csv", Encoding.Unicode));
                Assert.Equal(new[] { 78, 78 }, contacts.Select(r => r.Count));
                // The note is the last of the 78 columns.
                Assert.Equal("Met at the \"Spring, 2024\" fair", contacts[0][77]);
                Assert.Equal(new[] { "Jürgen", "Müller" }, new[] { contacts[1][1], contacts[1][3] });
                Assert.Contains("+49 89 5550100", contacts[1]);

                // vCard: a file per contact; messages and appointments have no vCard form.
                Support.Convert(root + "/vcf", 13);
                // Only the two contact files are written, across all folders.
                Assert.Equal(new[] { "Carol Smith.vcf", "Jürgen Müller.vcf" }, Directory.GetFiles(root + "/vcf/out", "*", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
                Assert.Contains("EMAIL;TYPE=INTERNET:juergen.mueller@example.de", File.ReadAllText(root + "/vcf/out/sample/alice@example.com/Contacts/Jürgen Müller.vcf"));
            });
        }

        [Fact]
        public void NamesFollowThePickedPatternAndNeverReplaceAnotherMessage()
        {
            Support.InFolder(root =>
            {
                // A second copy of the first message in the Inbox: same subject and date.
                StandIn.SampleStore.Write(root + "/source/sample.db");
                using (SqliteConnection conn = new SqliteConnection("Data Source=" + root + "/source/sample.db;Pooling=False"))
                {
                    conn.Open();
                    // Copies message 1 as MessageID 100 into the same folder with the same subject
                    // and date, so both map to the same name.
                    new SqliteCommand("INSERT INTO Messages SELECT 100, ContainerID, Subject, Received FROM Messages WHERE MessageID = 1", conn).ExecuteNonQuery();
                    new SqliteCommand("INSERT INTO Bodies SELECT 100, Body FROM Bodies WHERE MessageID = 1", conn).ExecuteNonQuery();
                }
                string inbox = root + "/" + Inbox;
                string sent = root + "/out/sample/alice@example.com/Sent Items/";
                string[] Names(string folder) => Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();

                // Pattern 0 is subject_day.month.year.
                Support.Convert(root, 2, window => Support.Get<ComboBox>(window, "folderComboBox").SelectedIndex = 0);
                string[] names = Names(inbox);
                Assert.Equal(3, names.Length);
                Assert.Equal(new[] { "Meeting agenda_4.3.2024.eml", "Welcome to the team_1.3.2024.eml" }, names.Take(2));
                // The clashing copy gets '_' and four capital letters; the other copy keeps the
                // plain name.
                Assert.Matches("^Welcome to the team_1\\.3\\.2024_[A-Z]{4}\\.eml$", names[2]);
                // A ':' in a subject becomes '_'.
                Assert.Equal(new[] { "Re_ Welcome to the team_1.3.2024.eml" }, Names(sent));

                Directory.Delete(root + "/out", true);
                // Pattern 8 starts with year.month.day, not zero-padded.
                Support.Convert(root, 2, window => Support.Get<ComboBox>(window, "folderComboBox").SelectedIndex = 8);
                Assert.Contains("2024.3.1_Carol Smith _carol@example.com__Welcome to the team.eml", Names(inbox));
                Assert.Contains("2024.3.4_Carol Smith _carol@example.com__Meeting agenda.eml", Names(inbox));

                // The running number restarts in each folder; a second run into the same output adds letters.
                Directory.Delete(root + "/out", true);
                Support.Convert(root, 2, window => Support.Get<ComboBox>(window, "folderComboBox").SelectedIndex = 9);
                // The three Inbox messages are numbered 1 to 3; Sent Items starts again at 1.
                Assert.Equal(new[] { "1.eml", "2.eml", "3.eml" }, Names(inbox));
                Assert.Equal(new[] { "1.eml" }, Names(sent));
                Support.Convert(root, 2, window => Support.Get<ComboBox>(window, "folderComboBox").SelectedIndex = 9);
                // A second run finds those names taken. Ordinal sorting puts '1_' plus letters
                // after '1.eml', since '.' sorts before '_'.
                Assert.Equal(6, Names(inbox).Length);
                Assert.Matches("^1_[A-Z]{4}\\.eml$", Names(sent)[1]);
            });
        }

        [Fact]
        public void FiltersApplyOnlyWhileTheFilterTabIsOn()
        {
            Support.InFolder(root =>
            {
                void SenderFilter(MainWindow window, bool on)
                {
                    Support.Get<CheckBox>(window, "filterEnabledCheck").Checked = on;
                    Support.Get<CheckBox>(window, "senderFilterCheck").Checked = true;
                    // The match ignores case: this upper-case text still matches the lower-case
                    // sender.
                    Support.Get<TextBox>(window, "senderFilterBox").Text = "CAROL";
                }
                Support.Convert(root, 2, window => SenderFilter(window, true));
                Assert.Equal(new[] { "Meeting agenda_4.3.2024.eml", "Welcome to the team_1.3.2024.eml" }, Directory.GetFiles(root + "/" + Inbox).Select(Path.GetFileName).OrderBy(n => n));
                // Other senders' messages are left out, including those in Sent Items.
                Assert.Empty(Directory.GetFiles(root + "/out/sample/bob@example.org/Inbox"));
                Assert.Empty(Directory.GetFiles(root + "/out/sample/alice@example.com/Sent Items"));
                // Contacts have no sender: the filter is for messages.
                Assert.Equal(2, Directory.GetFiles(root + "/out/sample/alice@example.com/Contacts").Length);

                Directory.Delete(root + "/out", true);
                // With the filter tab off, the same sender filter is ignored.
                Support.Convert(root, 2, window => SenderFilter(window, false));
                Assert.Single(Directory.GetFiles(root + "/out/sample/bob@example.org/Inbox"));
            });
        }

        [Fact]
        public void OutputThatCannotBeWrittenIsReportedAndLogged()
        {
            Support.InFolder(root =>
            {
                // The store's folder in the output is taken by a file.
                Directory.CreateDirectory(root + "/out");
                File.WriteAllText(root + "/out/sample", "taken");
                // One window serves all three runs, so they form one session.
                Support.WithScannedWindow(root, window =>
                {
                    List<string> texts = Support.ConvertIn(window, root, 2);

                    Assert.Equal(StringTable.StringAt581() + StringTable.StringAt582() + Path.Combine(root, "out"), texts[0]);
                    // The pointer to the log follows, because items failed.
                    Assert.Equal(StringTable.StringAt586(), texts[1]);
                    Assert.Contains(@"sample\alice@example.com\Inbox: ", File.ReadAllText(root + "/ConversionLog.txt"));
                    // Nothing else is written: out holds only the blocking file.
                    Assert.Equal(new[] { root + "/out/sample" }, Directory.GetFileSystemEntries(root + "/out"));

                    // The next run of the session writes everything: no pointer to the log.
                    Assert.Single(Support.ConvertIn(window, root, 2, _ => Support.Get<TextBox>(window, "outputPathBox").Text = root + "/written"));

                    // An output path under a file cannot be made at all.
                    texts = Support.ConvertIn(window, root, 2, _ => Support.Get<TextBox>(window, "outputPathBox").Text = root + "/out/sample/out");
                    Assert.Single(texts);
                    // The failure is reported by its exception type instead of the completion
                    // text.
                    Assert.Contains("IOException", texts[0]);
                });
            });
        }
    }
}
