using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using App.Strings;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using MimeKit;
using Xunit;

namespace WelneLix.Tests
{
    /// <summary>The archives and bundles of modes 16 and 18 to 21.</summary>
    public class ArchiveTests
    {
        /// <summary>A zip file's entries (folders end in '/'), each with its bytes.</summary>
        private static Dictionary<string, byte[]> ReadZip(string path)
        {
            // Folder entries give empty arrays; two entries of the same name would make
            // ToDictionary throw.
            using (ZipArchive zip = new ZipArchive(File.OpenRead(path), ZipArchiveMode.Read))
                return zip.Entries.ToDictionary(e => e.FullName, e =>
                {
                    using (MemoryStream bytes = new MemoryStream())
                    {
                        e.Open().CopyTo(bytes);
                        return bytes.ToArray();
                    }
                });
        }

        /// <summary>The subjects of the messages of an mbox file, as MimeKit reads them.</summary>
        private static List<string> MboxSubjects(Stream mbox)
        {
            List<string> subjects = new List<string>();
            MimeParser parser = new MimeParser(mbox, MimeFormat.Mbox);
            // Length is checked first so an empty mbox (a folder with no messages) gives an empty
            // list without calling ParseMessage; the stream must be seekable.
            while (mbox.Length > 0 && !parser.IsEndOfStream)
                subjects.Add(parser.ParseMessage().Subject);
            return subjects;
        }

        /// <summary>
        /// Every message subject of the sample store across all folders. Tests compare them sorted,
        /// so each must appear exactly once and the order here does not matter. One holds non-ASCII
        /// letters and a dash, to check that they survive.
        /// </summary>
        private static readonly string[] Subjects =
        {
            "Welcome to the team", "Meeting agenda", "Grüße aus München – Projektplan", "Budget 2024", "Re: Welcome to the team",
            "Newsletter March", "Old notes"
        };

        [Fact]
        public void TarGzHoldsEveryTickedFolderAndMessage()
        {
            Support.InFolder(root =>
            {
                Support.Convert(root, 16);

                // The messages end up only in the archive: no Mails folder is left beside it, and
                // the archive is the only file.
                Assert.False(Directory.Exists(root + "/out/Mails"));
                string archive = Directory.GetFiles(root + "/out").Single();
                // Named by the current date, as yyyy-MM-dd.tgz.
                Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd") + ".tgz", Path.GetFileName(archive));
                Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
                // Entry names are read as UTF-8 so that non-ASCII folder and file names match.
                using (TarInputStream tar = new TarInputStream(new GZipInputStream(File.OpenRead(archive)), Encoding.UTF8))
                    for (TarEntry entry = tar.GetNextEntry(); entry != null; entry = tar.GetNextEntry())
                    {
                        MemoryStream bytes = new MemoryStream();
                        tar.CopyEntryContents(bytes);
                        entries.Add(entry.Name, bytes.ToArray());
                    }
                // Folders are entries with a trailing '/', so empty ones such as Drafts must still
                // appear.
                foreach (string folder in new[] { "alice@example.com/Inbox/Projects/2024/", "alice@example.com/Drafts/", "bob@example.org/Archive/Old/" })
                    Assert.Contains("Mails/sample/" + folder, entries.Keys);
                // Only .eml entries are messages; their sorted subjects must equal the seven
                // exactly.
                List<MimeMessage> messages = entries.Where(e => e.Key.EndsWith(".eml")).Select(e => MimeMessage.Load(new MemoryStream(e.Value))).ToList();
                Assert.Equal(Subjects.OrderBy(s => s), messages.Select(m => m.Subject).OrderBy(s => s));
                // Message files are named subject_day.month.year, and the attachment's file name
                // survives inside the .eml.
                Assert.Equal("agenda.txt", MimeMessage.Load(new MemoryStream(entries["Mails/sample/alice@example.com/Inbox/Meeting agenda_4.3.2024.eml"])).Attachments.Single().ContentDisposition.FileName);
            });
        }

        [Fact]
        public void ZippedBundleHoldsItsFilesEachWithACompanionAndTheFoldersAsMbox()
        {
            Support.InFolder(root =>
            {
                Support.Convert(root, 20);

                // Once out.zip is written, the out folder is gone.
                Assert.False(Directory.Exists(root + "/out"));
                Dictionary<string, byte[]> entries = ReadZip(root + "/out.zip");
                // The bundle's fixed files must match the embedded data byte for byte.
                Assert.Equal(EmbeddedData.B(), Encoding.UTF8.GetString(entries["ReadMe.txt"]));
                Assert.Equal(EmbeddedData.K(), entries["Contents/Info.plist"]);
                Assert.Equal(EmbeddedData.l(), entries["Contents/PkgInfo"]);
                Assert.Equal(EmbeddedData.F(), entries["Contents/._Resources"]);
                Assert.Equal(EmbeddedData.L(), entries["Contents/Resources/sample/alice@example.com/._Inbox.mbox"]);
                // A vCard's companion differs from its template only in the 4-byte tag at 88, which no other one shares.
                byte[] template = EmbeddedData.R();
                byte[] carol = entries["Contents/Resources/sample/alice@example.com/Contacts/._Carol Smith.vcf"];
                byte[] juergen = entries["Contents/Resources/sample/alice@example.com/Contacts/._Jürgen Müller.vcf"];
                Assert.Equal(template.Take(88).Concat(template.Skip(92)), carol.Take(88).Concat(carol.Skip(92)));
                Assert.Equal(template.Length, juergen.Length);
                Assert.NotEqual(carol.Skip(88).Take(4), juergen.Skip(88).Take(4));
                // Every written file and folder has its companion beside it, and there is no other.
                HashSet<string> written = new HashSet<string>(entries.Keys.Where(k => !Path.GetFileName(k).StartsWith("._")));
                // ToList iterates a copy, since the set grows inside the loop.
                foreach (string file in written.ToList())
                    for (string path = Path.GetDirectoryName(file); path.Length > 0; path = Path.GetDirectoryName(path))
                        written.Add(path);
                // A companion is '._' put before the last name part, in the same folder:
                // 'Contents/Resources' needs 'Contents/._Resources'. For a top-level name the
                // leading '/' is trimmed, so 'ReadMe.txt' needs '._ReadMe.txt'. Ordinal sorting
                // keeps the order independent of culture.
                Assert.Equal(written.Select(w => (Path.GetDirectoryName(w) + "/._" + Path.GetFileName(w)).TrimStart('/')).OrderBy(n => n, StringComparer.Ordinal),
                    entries.Keys.Where(k => Path.GetFileName(k).StartsWith("._")).OrderBy(n => n, StringComparer.Ordinal));
                Assert.Contains("Contents/Resources/sample/alice@example.com/Contacts/Carol Smith.vcf", written);
                // Companions also end in .mbox, so entries with '/._' are left out.
                List<string> subjects = entries.Where(e => e.Key.EndsWith(".mbox") && !e.Key.Contains("/._")).SelectMany(e => MboxSubjects(new MemoryStream(e.Value))).ToList();
                Assert.Equal(Subjects.OrderBy(s => s), subjects.OrderBy(s => s));
                // A folder's mbox holds only its own messages, in store order; the subfolders'
                // messages are in their own files.
                Assert.Equal(new[] { "Welcome to the team", "Meeting agenda" }, MboxSubjects(new MemoryStream(entries["Contents/Resources/sample/alice@example.com/Inbox.mbox"])));

                // A zip that cannot be written (its name is taken by a folder) is reported, and the bundle stays unzipped.
                Directory.CreateDirectory(root + "/kept.zip");
                // This run's zip, kept.zip, collides with the folder made above.
                List<string> texts = Support.Convert(root, 20, window => Support.Get<TextBox>(window, "outputPathBox").Text = root + "/kept");
                // The zip failure comes first, then the usual completion text naming the unzipped
                // folder.
                Assert.Equal(new[] { StringTable.GetCachedString1081(), StringTable.StringAt581() + StringTable.StringAt582() + root + "/kept" }, texts);
                Assert.Equal(new[] { "Welcome to the team", "Meeting agenda" }, MboxSubjects(new MemoryStream(File.ReadAllBytes(root + "/kept/Contents/Resources/sample/alice@example.com/Inbox.mbox"))));
            });
        }

        [Fact]
        public void OlmArchiveHoldsAMessageFilePerMessageWithItsAttachmentsAndTheContacts()
        {
            Support.InFolder(root =>
            {
                // A read-only folder already in the output folder.
                Directory.CreateDirectory(root + "/out/Old").Attributes |= FileAttributes.ReadOnly;
                // Only this run points strInstallationPath at the test assembly's folder; the
                // second run below leaves it unset.
                Support.Convert(root, 21, window => Support.Set(window, "strInstallationPath", Path.GetDirectoryName(typeof(MainWindow).Assembly.Location)));

                // GetFiles counts files only, so the read-only Old folder is not counted here; it
                // is expected inside the archive as 'Old/'.
                string archive = Directory.GetFiles(root + "/out").Single();
                Assert.StartsWith("Archive_", Path.GetFileName(archive));
                Assert.EndsWith(".olm", archive);
                Dictionary<string, byte[]> entries = ReadZip(archive);
                // Each entry's check value is that of its content.
                using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(archive))
                    foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zip)
                    {
                        var crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();
                        crc.Update(entries[entry.Name]);
                        Assert.Equal(crc.Value, entry.Crc);
                    }
                // Every .xml entry other than Contacts.xml is one message.
                List<XDocument> messages = entries.Where(e => e.Key.EndsWith(".xml") && !e.Key.EndsWith("Contacts.xml")).Select(e => XDocument.Parse(Encoding.UTF8.GetString(e.Value))).ToList();
                Assert.Equal(Subjects.OrderBy(s => s), messages.Select(m => m.Descendants("OPFMessageCopySubject").Single().Value).OrderBy(s => s));
                XDocument agenda = XDocument.Parse(Encoding.UTF8.GetString(entries["Local/sample/alice@example.com/Inbox/Meeting agenda_4.3.2024.xml"]));
                Assert.Equal("carol@example.com", (string)agenda.Descendants("OPFMessageCopyFromAddresses").Elements().Single().Attribute("OPFContactEmailAddressAddress"));
                // Attachment URLs are paths inside the archive, into the folder's Attachments
                // folder.
                Assert.Equal("Local/sample/alice@example.com/Inbox/Attachments/agenda.txt", (string)agenda.Descendants("messageAttachment").Single().Attribute("OPFAttachmentURL"));
                Assert.StartsWith("1. Budget", Encoding.UTF8.GetString(entries["Local/sample/alice@example.com/Inbox/Attachments/agenda.txt"]));
                XDocument contacts = XDocument.Parse(Encoding.UTF8.GetString(entries["Local/Contacts.xml"]));
                // The count attribute must match the two contacts, which follow in store order.
                Assert.Equal("2", (string)contacts.Root.Attribute("count"));
                Assert.Equal(new[] { "Carol", "Jürgen" }, contacts.Root.Elements("contact").Select(c => c.Element("OPFContactCopyFirstName").Value));
                Assert.Contains("Old/", entries.Keys);

                // Run from a folder without the templates, with a file in the output folder open elsewhere: the messages
                // that cannot be written are logged, and the archive that cannot be made is reported and its files kept.
                Directory.CreateDirectory(root + "/kept");
                List<string> texts;
                // FileShare.None keeps notes.txt locked for the whole run.
                using (FileStream open = new FileStream(root + "/kept/notes.txt", FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                    texts = Support.Convert(root, 21, window => Support.Get<TextBox>(window, "outputPathBox").Text = root + "/kept");
                // A third text, the pointer to the log, follows because messages failed.
                Assert.Equal(new[] { StringTable.GetCachedString1081(), StringTable.StringAt581() + StringTable.StringAt582() + root + "/kept", StringTable.StringAt586() }, texts);
                // Log paths use '\' separators. The Inbox has two messages of its own, and neither
                // was written.
                Assert.Contains(@"sample\alice@example.com\Inbox: 0 of 2 items converted", File.ReadAllText(root + "/ConversionLog.txt"));
                Assert.True(Directory.Exists(root + "/kept/Local/sample/alice@example.com/Inbox"));
            });
        }

        /// <summary>The subjects of every mbox file below folder: in a mail client's profile every file is one.</summary>
        private static List<string> ProfileSubjects(string folder)
        {
            // AllDirectories also takes the subfolders' files, which sit under their .sbd folders.
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).SelectMany(f =>
            {
                using (FileStream mbox = File.OpenRead(f))
                    return MboxSubjects(mbox);
            }).ToList();
        }

        [Fact]
        public void WithNoProfileFoundTheMailClientsMboxFilesGoWhereTheUserBrowses()
        {
            // Environment variables are process-wide, so the old value is restored in finally.
            string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Support.InFolder(root =>
            {
                // With an empty config folder no profile is found, so the output folder comes from
                // the browse dialog.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", root + "/config");
                Directory.CreateDirectory(root + "/chosen");
                List<string> texts;
                try
                {
                    texts = Support.Convert(root, 18, window =>
                    {
                        Support.Get<FolderBrowserDialog>(window, "folderDialog").SelectedPath = root + "/chosen";
                        Support.Get<Button>(window, "browseButton").PerformClick();
                    }, Support.Press(DialogResult.OK), Support.Press(DialogResult.OK));

                    // A profile list without its second line: the profile folder ending in ".default" is taken.
                    string profile = Directory.CreateDirectory(root + "/config/Thunderbird/Profiles/x1y2.default").FullName;
                    File.WriteAllText(root + "/config/Thunderbird/profiles.ini", "[General]\n");
                    Support.WithWindow(window =>
                    {
                        // Picking the mode again, now that a profile exists, fills the output path
                        // from it.
                        Support.Get<ComboBox>(window, "formatComboBox").SelectedIndex = 18;
                        Assert.Equal(profile + "\\Mail\\Local Folders", Support.Get<TextBox>(window, "outputPathBox").Text);
                    });
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
                }

                Assert.Equal(StringTable.StringAt493(), texts[0]);
                // The browsed folder gets a stamped mbox file and its .sbd folder, which then takes the run's own.
                string chosen = Directory.GetDirectories(root + "/chosen").Single();
                // The run's folder ends in '.sbd'; without those 4 characters it names the mbox
                // file beside it, as 'X.sbd' and 'X'.
                string run = Directory.GetDirectories(chosen).Single();
                Assert.True(File.Exists(run.Substring(0, run.Length - 4)));
                // A folder's messages are in a file named after it, and its subfolders are in
                // 'name.sbd'.
                Assert.Equal(new[] { "Welcome to the team", "Meeting agenda" }, MboxSubjects(new MemoryStream(File.ReadAllBytes(run + "/sample.sbd/alice@example.com.sbd/Inbox"))));
                Assert.True(Directory.Exists(run + "/sample.sbd/alice@example.com.sbd/Inbox.sbd/Projects.sbd"));
                Assert.Equal(Subjects.OrderBy(s => s), ProfileSubjects(run).OrderBy(s => s));
            });
        }

        [Fact]
        public void MboxFilesGoIntoTheMailClientsProfileFound()
        {
            string data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Support.InFolder(root =>
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", root + "/data");
                // A profile under XDG_DATA_HOME with a Local Folders folder is used without
                // asking.
                string local = Directory.CreateDirectory(root + "/data/Thunderbird/Profiles/default/Mail/Local Folders").FullName;
                try
                {
                    Support.Convert(root, 19);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
                }

                string run = Directory.GetDirectories(local).Single();
                // Local Folders ends up with just one file and a folder of the same name plus
                // '.sbd'; Ordinal sorting puts 'X' before 'X.sbd'.
                Assert.Equal(new[] { Path.GetFileName(run).Replace(".sbd", string.Empty), Path.GetFileName(run) }, Directory.GetFileSystemEntries(local).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
                Assert.Equal(Subjects.OrderBy(s => s), ProfileSubjects(run).OrderBy(s => s));
                // The 2024 file holds only its own message.
                Assert.Equal(new[] { "Budget 2024" }, MboxSubjects(new MemoryStream(File.ReadAllBytes(run + "/sample.sbd/alice@example.com.sbd/Inbox.sbd/Projects.sbd/2024"))));
            });
        }
    }
}
