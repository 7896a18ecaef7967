using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;

namespace WelneLix.Tests
{
    /// <summary>The archives and bundles of modes 16, 18 to 21 and the parts they are built from.</summary>
    public class ArchiveTests
    {
        private static string NewRoot() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "welnelix-archive-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>A zip file's entries (folders end in '/'), each with its bytes.</summary>
        private static Dictionary<string, byte[]> ReadZip(string path)
        {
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

        [Fact]
        public void Crc32GivesTheCheckValueOfZipEntries()
        {
            Assert.Equal(0xCBF43926u, Crc32Calculator.Compute(Encoding.ASCII.GetBytes("123456789")));
            Assert.Equal(0u, Crc32Calculator.Compute(new byte[0]));
        }

        [Fact]
        public void ArchiveHoldsEveryFolderAndFileBelowItsFolderButNotItself()
        {
            string root = NewRoot();
            try
            {
                Directory.CreateDirectory(root + "/Local/Empty");
                Directory.CreateDirectory(root + "/Local/Müller/Inbox");
                File.WriteAllText(root + "/Local/Müller/Inbox/message.xml", "<email>Grüße</email>");
                byte[] large = Enumerable.Range(0, 70000).Select(i => (byte)i).ToArray();
                File.WriteAllBytes(root + "/Local/Contacts.xml", large);

                using (MainWindow window = new MainWindow())
                    Support.Call(window, "CreateZipArchive", root, root + @"\Archive.olm");

                Dictionary<string, byte[]> entries = ReadZip(root + "/Archive.olm");
                Assert.Equal(new[] { "Local/", "Local/Contacts.xml", "Local/Empty/", "Local/Müller/", "Local/Müller/Inbox/", "Local/Müller/Inbox/message.xml" },
                    entries.Keys.OrderBy(k => k, StringComparer.Ordinal));
                Assert.Equal(large, entries["Local/Contacts.xml"]);
                Assert.Equal("<email>Grüße</email>", Encoding.UTF8.GetString(entries["Local/Müller/Inbox/message.xml"]));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void CompanionsLieBesideTheirFileOrFolderAndEachVCardsIsUnique()
        {
            string root = NewRoot();
            try
            {
                Directory.CreateDirectory(root + "/Resources");
                OpimExporter.WriteOPIM(root + @"\ReadMe.txt", OPIMType.Text);
                OpimExporter.WriteOPIM(root + @"\Resources\", OPIMType.Directory);
                OpimExporter.WriteOPIM(root + @"\Resources\Carol.vcf", OPIMType.VCard);
                OpimExporter.WriteOPIM(root + @"\Resources\Dave.vcf", OPIMType.VCard);

                Assert.Equal(new[] { "._ReadMe.txt", "._Resources", "Resources" }, Directory.GetFileSystemEntries(root).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
                Assert.Equal(EmbeddedData.q(), File.ReadAllBytes(root + "/._ReadMe.txt"));
                Assert.Equal(EmbeddedData.F(), File.ReadAllBytes(root + "/._Resources"));

                // A companion is an AppleDouble file; a vCard's differs from its template only in the 4-byte tag at 88.
                byte[] carol = File.ReadAllBytes(root + "/Resources/._Carol.vcf"), dave = File.ReadAllBytes(root + "/Resources/._Dave.vcf");
                byte[] template = EmbeddedData.R();
                Assert.Equal(new byte[] { 0, 5, 0x16, 7 }, template.Take(4));
                Assert.Equal("vCrd", Encoding.ASCII.GetString(template, 50, 4));
                Assert.Equal(template.Length, carol.Length);
                Assert.Equal(template.Take(88).Concat(template.Skip(92)), carol.Take(88).Concat(carol.Skip(92)));
                Assert.NotEqual(carol.Skip(88).Take(4), dave.Skip(88).Take(4));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
