using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Data.Sqlite;
using Xunit;

namespace WelneLix.Tests
{
    public class StoreTests
    {
        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "welnelix-store-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static IEnumerable<TreeNode> Below(TreeNode node) =>
            node.Nodes.Cast<TreeNode>().SelectMany(child => new[] { child }.Concat(Below(child)));

        [Fact]
        public void NextScansTheStoresOfTheFolderIntoTheTree()
        {
            string folder = NewFolder();
            StandIn.SampleStore.Write(Path.Combine(folder, "sample.db"));
            File.WriteAllText(Path.Combine(folder, "broken.db"), "not a store");
            try
            {
                Support.WithWindow(window =>
                {
                    // Step 2 with the folder picked, as BrowseSourceFolder leaves it; Next starts the scan.
                    Support.Set(window, "currentStep", 2);
                    Support.Get<TextBox>(window, "sourcePathBox").Text = folder;
                    Support.Set(window, "strSourceDirectory", folder);
                    Support.Call(window, "OnNextClicked", null, EventArgs.Empty);
                    BackgroundWorker scan = Support.Get<BackgroundWorker>(window, "scanWorker");
                    while (scan.IsBusy)
                        Application.DoEvents();
                    TreeView tree = Support.Get<TreeView>(window, "sourceTreeView");
                    tree.Refresh();
                    Application.DoEvents();

                    TreeNode source = tree.Nodes[0].Nodes[0];
                    Assert.Equal(new[] { "broken", "sample" }, source.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(t => t));
                    Assert.Empty(source.Nodes["broken"].Nodes);
                    TreeNode store = source.Nodes["sample"];
                    Assert.Equal(new[]
                    {
                        "alice@example.com", "alice@example.com\\Inbox", "alice@example.com\\Inbox\\Projects",
                        "alice@example.com\\Inbox\\Projects\\2024", "alice@example.com\\Sent Items", "alice@example.com\\Drafts",
                        "alice@example.com\\Contacts", "alice@example.com\\Calendar",
                        "bob@example.org", "bob@example.org\\Inbox", "bob@example.org\\Archive", "bob@example.org\\Archive\\Old"
                    }, Below(store).Select(n => n.FullPath.Substring(store.FullPath.Length + 1)));
                    Assert.All(Below(store), n => Assert.True(n.Checked));
                    Assert.Equal(3, ((MainWindow.StoreDBContainersTable)store.Nodes[0].Nodes[0].Nodes[0].Tag).iContainerID);

                    // Unticking an account unticks its folders and leaves the other account ticked.
                    store.Nodes[0].Checked = false;
                    Assert.All(Below(store.Nodes[0]), n => Assert.False(n.Checked));
                    Assert.True(store.Nodes[1].Nodes[1].Nodes[0].Checked);

                    // Picked files (as OnBrowseFilesClick leaves them) and Next again: only their stores stay.
                    Support.Set(window, "sourcePaths", new List<string> { Path.Combine(folder, "sample.db") });
                    Support.Set(window, "ignoreFolderFilter", true);
                    Support.Set(window, "currentStep", 2);
                    Support.Call(window, "OnNextClicked", null, EventArgs.Empty);
                    while (scan.IsBusy)
                        Application.DoEvents();
                    Assert.Equal(new[] { "sample" }, tree.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                });
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EveryItemReadsBackAsItsFullTextInEitherLayout(bool separateBodies)
        {
            string folder = NewFolder();
            string path = Path.Combine(folder, "sample.db");
            try
            {
                IList<StandIn.SampleStore.Item> items = StandIn.SampleStore.Write(path, separateBodies);
                using (MainWindow window = new MainWindow())
                {
                    // The bodies are stored in turn as text, gzip, zlib and Base64.
                    foreach (StandIn.SampleStore.Item item in items)
                    {
                        Assert.True(window.TryReadMessageByIds(path, item.MessageId, item.ContainerId, out string text), item.Subject);
                        Assert.Equal(item.Text, text);
                    }
                    Assert.False(window.TryReadMessageByIds(path, items[0].MessageId, items[0].ContainerId + 1, out string _));
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void NoBodyColumnOrNoStoreReadsNothing()
        {
            string folder = NewFolder();
            string path = Path.Combine(folder, "sample.db");
            try
            {
                IList<StandIn.SampleStore.Item> items = StandIn.SampleStore.Write(path, false);
                using (SqliteConnection conn = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
                {
                    conn.Open();
                    using (SqliteCommand command = new SqliteCommand("ALTER TABLE Messages RENAME COLUMN Body TO Note", conn))
                        command.ExecuteNonQuery();
                }
                string missing = Path.Combine(folder, "missing.db");
                using (MainWindow window = new MainWindow())
                {
                    Assert.False(window.TryReadMessageByIds(path, items[0].MessageId, items[0].ContainerId, out string _));
                    Assert.False(window.TryReadMessageByIds(missing, items[0].MessageId, items[0].ContainerId, out string _));
                }
                Assert.False(File.Exists(missing));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
