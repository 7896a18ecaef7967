using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using App.Strings;
using Aspose.Email.Storage.Pst;
using Xunit;

namespace WelneLix.Tests
{
    public class PstTests
    {
        /// <summary>A written store's entries (folders end in '/'), each with its text.</summary>
        private static Dictionary<string, string> ReadStore(string path)
        {
            // The written store is read as a zip archive. ToDictionary throws if two entries share
            // a name.
            using (var zip = new ZipArchive(File.OpenRead(path), ZipArchiveMode.Read))
                return zip.Entries.ToDictionary(e => e.FullName, e => new StreamReader(e.Open()).ReadToEnd());
        }

        [Fact]
        public void PstGetsTheTickedFoldersMessagesInTheirTree()
        {
            Support.InFolder(root =>
            {
                // Mode 0, with the output path taken from the box.
                List<string> texts = Support.Convert(root, 0, window => Support.Get<TextBox>(window, "outputPathBox").Text = root + "/Out.pst");

                // The success texts are followed directly by the output path.
                Assert.Equal(StringTable.StringAt581() + StringTable.StringAt582() + root + "/Out.pst", texts[0]);
                Dictionary<string, string> store = ReadStore(root + "/Out.pst");
                // Messages are numbered in six digits from 000001 within each folder, under the
                // store name, account and folder.
                Assert.Equal(new[] { "sample/alice@example.com/Inbox/000001.eml", "sample/alice@example.com/Inbox/000002.eml" },
                    store.Keys.Where(k => k.StartsWith("sample/alice@example.com/Inbox/0")).OrderBy(k => k, StringComparer.Ordinal));
                Assert.Contains("Subject: Meeting agenda", store["sample/alice@example.com/Inbox/000002.eml"]);
                // An empty folder is still written as a folder entry.
                Assert.Contains("sample/alice@example.com/Drafts/", store.Keys);
                Assert.Contains("sample/bob@example.org/Archive/Old/", store.Keys);
                Assert.Equal(7, store.Keys.Count(k => k.EndsWith(".eml")));
            });
        }

        [Fact]
        public void PstPerSourceFileOpensOneStorePerFolderNameBesideTheChosenPath()
        {
            Support.InFolder(dir =>
            {
                // A file that already holds one of the names must be left as it is.
                File.WriteAllText(dir + "/Out_Home.pst", "taken");
                Support.WithWindow(window =>
                {
                    Support.Set(window, "IncludeAllFiles", true);
                    Support.Get<CheckBox>(window, "CreatePstPerFileCheckBox").Checked = true;
                    Support.Get<TextBox>(window, "outputPathBox").Text = dir + "/Out.pst";
                    Support.Get<SaveFileDialog>(window, "SaveDialog").FileName = "Out";
                    // A source file goes to the store named after its parent folder when that name
                    // is listed. "Other" is not listed, so d.db gets no store.
                    Support.Get<List<string>>(window, "FolderNames").AddRange(new[] { "Team", "Home" });
                    foreach (string file in new[] { @"C:\src\Team\a.db", @"C:\src\Team\b.db", @"C:\src\Home\c.db", @"C:\src\Other\d.db" })
                    {
                        Support.Get<List<string>>(window, "srcMboxFiles").Add(file);
                        Support.Get<List<TreeNode>>(window, "srchItemDB").Add(new TreeNode(file));
                    }

                    List<string> texts = Support.Answering(() => Support.Call(window, "ConvertToPst"));

                    // The success text names the stores with '*' in place of the folder name.
                    Assert.Contains(StringTable.StringAt581() + StringTable.StringAt582() + dir + "/Out_*.pst", texts);
                });
                // Files of one name share a store, a taken name gets a counter, an unmatched file none.
                Assert.Equal(new[] { "Out_Home.pst", "Out_Home_0.pst", "Out_Team.pst" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
                // The ".store" entry holds the store's name without ".pst".
                Assert.Equal("Out_Team", ReadStore(dir + "/Out_Team.pst")[".store"]);
                Assert.Equal("Out_Home_0", ReadStore(dir + "/Out_Home_0.pst")[".store"]);
                Assert.Equal("taken", File.ReadAllText(dir + "/Out_Home.pst"));
            });
        }

        [Fact]
        public void PstAtAPathThatCannotBeWrittenGivesTheErrorInsteadOfSuccess()
        {
            Support.InFolder(dir =>
            {
                Support.WithWindow(window =>
                {
                    Support.Get<TextBox>(window, "outputPathBox").Text = dir + "/missing/Out.pst";

                    List<string> texts = Support.Answering(() => Support.Call(window, "ConvertToPst"));

                    Assert.Single(texts);
                    Assert.Contains("missing", texts[0]);
                });
                // Nothing is left in the folder, not even a partial store.
                Assert.Empty(Directory.GetFileSystemEntries(dir));
            });
        }

        [Fact]
        public void CheckPstSizeContinuesInTheNextFileOnlyPastTheChosenLimit()
        {
            Support.InFolder(dir =>
            {
                Support.WithWindow(window =>
                {
                    // A sparse file stands for a store that has grown just past 2 GB.
                    using (var big = File.Create(dir + "/big.pst"))
                        big.SetLength(2147483648L + 1);
                    PersonalStorage first = PersonalStorage.Create(dir + "/Out.pst", FileFormatVersion.Unicode);
                    FolderInfo inbox = first.RootFolder.AddSubFolder("Inbox");
                    Support.Set(window, "CurrentPst", first);
                    Support.Set(window, "CurrentPstPath", dir + "/Out.pst");
                    // The size is checked on the file at CurrentPstFilePath, so this points at the
                    // big file while Out.pst stays the store in use.
                    Support.Set(window, "CurrentPstFilePath", dir + "/big.pst");
                    Support.Set(window, "PstDisplayName", "Out");
                    // The source file's name, "store.db", becomes the top folder of the next
                    // store.
                    Support.Set(window, "CurrentSourcePath", @"C:\src\store.db");

                    Support.Set(window, "PstSizeLimitIndex", 1);
                    // An array is passed so that a folder swapped in by CheckPstSize can be read
                    // back from args[0].
                    object[] args = { inbox, "", @"Account\Inbox" };
                    // Under index 1 the big file is within the limit, so the folder is kept and no
                    // new file is made.
                    Support.Call(window, "CheckPstSize", args);
                    Assert.Same(inbox, args[0]);
                    Assert.False(File.Exists(dir + "/Out_1.pst"));

                    Support.Set(window, "PstSizeLimitIndex", 0);
                    // Under index 0 the check starts Out_1.pst and puts the matching Inbox there,
                    // under store.db/Account/Inbox, into args[0].
                    Support.Call(window, "CheckPstSize", args);
                    Assert.Equal(dir + "/Out_1.pst", Support.Get<string>(window, "CurrentPstFilePath"));
                    var message = new Aspose.Email.MailMessage { Subject = "After the split" };
                    ((FolderInfo)args[0]).AddMessage(Aspose.Email.Mapi.MapiMessage.FromMailMessage(message));

                    // The next file's name is taken by a folder: the store in use stays open and takes the next message.
                    Directory.CreateDirectory(dir + "/Out_2.pst");
                    // Pointing back at the big file makes the check try to split again.
                    Support.Set(window, "CurrentPstFilePath", dir + "/big.pst");
                    Support.Call(window, "CheckPstSize", args);
                    ((FolderInfo)args[0]).AddMessage(Aspose.Email.Mapi.MapiMessage.FromMailMessage(new Aspose.Email.MailMessage { Subject = "Kept" }));
                    // Disposing writes the last store out before it is read.
                    Support.Get<PersonalStorage>(window, "CurrentPst").Dispose();
                });
                Dictionary<string, string> split = ReadStore(dir + "/Out_1.pst");
                Assert.Equal(new[] { ".store", "store.db/", "store.db/Account/", "store.db/Account/Inbox/", "store.db/Account/Inbox/000001.eml", "store.db/Account/Inbox/000002.eml" }, split.Keys.OrderBy(n => n, StringComparer.Ordinal));
                Assert.Equal("Out_1", split[".store"]);
                Assert.Contains("Subject: After the split", split["store.db/Account/Inbox/000001.eml"]);
                Assert.Contains("Subject: Kept", split["store.db/Account/Inbox/000002.eml"]);
                // The first store keeps only its Inbox folder. The messages added after the split
                // went to Out_1.pst.
                Assert.Equal(new[] { ".store", "Inbox/" }, ReadStore(dir + "/Out.pst").Keys.OrderBy(n => n, StringComparer.Ordinal));
            });
        }
    }
}
