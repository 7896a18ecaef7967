using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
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
        /// As a user does it: the sample store's folder scanned into the tree (step 3), then on step 4
        /// the format, the output folder and Next; waits for the conversion, closing its message boxes.
        /// Returns the boxes' texts; the output is under root/out.
        /// </summary>
        internal static List<string> Convert(string root, int mode, Action<MainWindow> options = null)
        {
            return Convert(root, mode, out string _, options);
        }

        /// <summary>The same; desktop is where SaveAttachments puts the attachments of this run.</summary>
        internal static List<string> Convert(string root, int mode, out string desktop, Action<MainWindow> options = null)
        {
            string source = Path.Combine(root, "source");
            if (!File.Exists(Path.Combine(source, "sample.db")))
                StandIn.SampleStore.Write(Path.Combine(source, "sample.db"));
            List<string> texts = null;
            string attachments = null;
            Support.WithWindow(window =>
            {
                Support.Set(window, "currentStep", 2);
                Support.Get<TextBox>(window, "sourcePathBox").Text = source;
                Support.Set(window, "strSourceDirectory", source);
                Support.Call(window, "OnNextClicked", null, EventArgs.Empty);
                BackgroundWorker scan = Support.Get<BackgroundWorker>(window, "scanWorker");
                while (scan.IsBusy)
                    Application.DoEvents();
                Support.Call(window, "OnNextClicked", null, EventArgs.Empty);

                Support.Get<ComboBox>(window, "formatComboBox").SelectedIndex = mode;
                Support.Get<TextBox>(window, "outputPathBox").Text = Path.Combine(root, "out");
                Support.Set(window, "OutputDirectory", root);
                options?.Invoke(window);
                texts = Support.ClosingMessageBoxes(() =>
                {
                    Support.Call(window, "OnNextClicked", null, EventArgs.Empty);
                    Thread worker = Support.Get<Thread>(window, "workerThread");
                    while (worker != null && worker.IsAlive)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }
                });
                attachments = Support.Get<string>(window, "desktopOutputPath");
            });
            desktop = attachments;
            return texts;
        }

        private static string NewRoot() => Path.Combine(Path.GetTempPath(), "welnelix-conv-" + Guid.NewGuid().ToString("N"));

        private static void Delete(params string[] folders)
        {
            foreach (string folder in folders)
                if (folder != null && Directory.Exists(folder))
                    Directory.Delete(folder, true);
        }

        private const string Inbox = "out/sample/alice@example.com/Inbox/";

        [Theory]
        [InlineData(1, ".msg")]
        [InlineData(2, ".eml")]
        [InlineData(3, ".emlx")]
        [InlineData(17, "")]
        public void MessageFilesKeepTheFolderTreeAndTheWholeMessage(int mode, string extension)
        {
            string root = NewRoot();
            try
            {
                List<string> texts = Convert(root, mode);

                Assert.Equal(StringTable.StringAt581() + StringTable.StringAt582() + Path.Combine(root, "out"), texts[0]);
                string folder = Path.Combine(root, Inbox + (mode == 17 ? "cur/" : ""));
                string file = folder + "Meeting agenda_4.3.2024" + extension;
                Assert.Equal(new[] { file, folder + "Welcome to the team_1.3.2024" + extension }, Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal));
                Assert.True(File.Exists(Path.Combine(root, "out/sample/alice@example.com/Inbox/Projects/2024" + (mode == 17 ? "/cur" : "") + "/Budget 2024_15.1.2024" + extension)));
                Assert.Empty(Directory.GetFiles(Path.Combine(root, "out/sample/alice@example.com/Drafts"), "*", SearchOption.AllDirectories));
                Assert.Contains(@"sample\alice@example.com\Drafts: 0 of 0 items converted", File.ReadAllText(Path.Combine(root, "ConversionLog.txt")));
                Assert.True(File.Exists(Path.Combine(root, "out/sample/alice@example.com/Contacts" + (mode == 17 ? "/cur" : "") + "/Carol Smith.vcf")));

                byte[] bytes = File.ReadAllBytes(file);
                if (mode == 1)
                {
                    // An Outlook message is a compound file; its texts are kept as UTF-16.
                    Assert.Equal(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 }, bytes.Take(4));
                    string unicode = Encoding.Unicode.GetString(bytes) + Encoding.Unicode.GetString(bytes, 1, bytes.Length - 1);
                    foreach (string part in new[] { "Meeting agenda", "carol@example.com", "the agenda is attached.", "agenda.txt" })
                        Assert.Contains(part, unicode);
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
                MimeMessage message = MimeMessage.Load(new MemoryStream(bytes, skip, bytes.Length - skip));
                Assert.Equal("Meeting agenda", message.Subject);
                Assert.Equal("carol@example.com", message.From.Mailboxes.Single().Address);
                Assert.Equal(new DateTimeOffset(2024, 3, 4, 14, 30, 0, TimeSpan.Zero), message.Date);
                Assert.Contains("the agenda is attached.", message.TextBody);
                MimePart attachment = message.Attachments.OfType<MimePart>().Single();
                Assert.Equal("agenda.txt", attachment.FileName);
                using (StreamReader reader = new StreamReader(attachment.Content.Open()))
                    Assert.StartsWith("1. Budget", reader.ReadToEnd());
            }
            finally
            {
                Delete(root);
            }
        }
    
        /// <summary>The text a document file shows.</summary>
        private static string DocumentText(string file)
        {
            switch (Path.GetExtension(file))
            {
                case ".mhtml":
                    return MimeMessage.Load(file).HtmlBody;
                case ".odt":
                case ".docx":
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
            string root = NewRoot();
            string desktop = null;
            try
            {
                Convert(root, mode, out desktop);

                string file = Path.Combine(root, Inbox + "Meeting agenda_4.3.2024" + extension);
                string attachment = desktop.Replace('\\', '/') + "/sample/alice@example.com/Inbox/Meeting agenda_4.3.2024/agenda.txt";
                Assert.StartsWith("1. Budget", File.ReadAllText(attachment));
                string newsletter = Path.Combine(root, "out/sample/bob@example.org/Inbox/Newsletter March_2.3.2024" + extension);
                if (mode == 14)
                {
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
            }
            finally
            {
                Delete(root, desktop);
            }
        }
    }
}
