using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Data.Sqlite;
using Xunit;

namespace WelneLix.Tests
{
    public class StoreTests
    {
        /// <summary>
        /// Every node under the given one, depth first: each child, then its own descendants, in
        /// tree order. The node itself is not included.
        /// </summary>
        private static IEnumerable<TreeNode> Below(TreeNode node) =>
            node.Nodes.Cast<TreeNode>().SelectMany(child => new[] { child }.Concat(Below(child)));

        [Fact]
        public void NextScansTheStoresOfTheFolderIntoTheTree()
        {
            Support.InFolder(folder =>
            {
                StandIn.SampleStore.Write(Path.Combine(folder, "sample.db"));
                // A file that is not a store still gets a node, only without children, so one bad
                // file does not stop the scan.
                File.WriteAllText(Path.Combine(folder, "broken.db"), "not a store");
                Support.WithWindow(window =>
                {
                    Support.Scan(window, folder);
                    TreeView tree = Support.Get<TreeView>(window, "sourceTreeView");

                    // The first root's first child holds one node per store file. Their order is
                    // not asserted, hence the sort.
                    TreeNode source = tree.Nodes[0].Nodes[0];
                    Assert.Equal(new[] { "broken", "sample" }, source.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(t => t));
                    Assert.Empty(source.Nodes["broken"].Nodes);
                    TreeNode store = source.Nodes["sample"];
                    // Paths are relative to the store node, joined by the tree's path separator.
                    // The list is in depth-first order, so sibling order matters.
                    Assert.Equal(new[]
                    {
                        "alice@example.com", "alice@example.com\\Inbox", "alice@example.com\\Inbox\\Projects",
                        "alice@example.com\\Inbox\\Projects\\2024", "alice@example.com\\Sent Items", "alice@example.com\\Drafts",
                        "alice@example.com\\Contacts", "alice@example.com\\Calendar",
                        "bob@example.org", "bob@example.org\\Inbox", "bob@example.org\\Archive", "bob@example.org\\Archive\\Old"
                    }, Below(store).Select(n => n.FullPath.Substring(store.FullPath.Length + 1)));
                    Assert.All(Below(store), n => Assert.True(n.Checked));
                    // The Projects folder carries its table row as Tag; container ID 3 is the one
                    // the sample store gives it.
                    Assert.Equal(3, ((MainWindow.StoreDBContainersTable)store.Nodes[0].Nodes[0].Nodes[0].Tag).iContainerID);

                    // Unticking an account unticks its folders and leaves the other account ticked.
                    store.Nodes[0].Checked = false;
                    Assert.All(Below(store.Nodes[0]), n => Assert.False(n.Checked));
                    // This is bob's Archive\Old, which stays ticked.
                    Assert.True(store.Nodes[1].Nodes[1].Nodes[0].Checked);

                    // Picked files (as OnBrowseFilesClick leaves them) and Next again: only their stores stay.
                    Support.Set(window, "sourcePaths", new List<string> { Path.Combine(folder, "sample.db") });
                    // With the folder filter ignored, the rescan takes only the picked files, so
                    // broken.db drops out although it is still in the folder.
                    Support.Set(window, "ignoreFolderFilter", true);
                    Support.Scan(window, folder);
                    Assert.Equal(new[] { "sample" }, tree.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                });
            });
        }

        [Fact]
        public void AnItemIsReadByItsIdsInEitherLayoutAndNothingWithoutABodyOrAStore()
        {
            Support.InFolder(folder =>
            {
                string path = Path.Combine(folder, "sample.db");
                using (MainWindow window = new MainWindow())
                {
                    // The bodies are stored in turn as text, gzip, zlib and Base64.
                    foreach (bool separateBodies in new[] { false, true })
                    {
                        IList<StandIn.SampleStore.Item> items = StandIn.SampleStore.Write(path, separateBodies);
                        foreach (StandIn.SampleStore.Item item in items)
                        {
                            Assert.True(window.TryReadMessageByIds(path, item.MessageId, item.ContainerId, out string text), item.Subject);
                            Assert.Equal(item.Text, text);
                        }
                        // The right message ID under a wrong container finds nothing, so both IDs
                        // must match.
                        Assert.False(window.TryReadMessageByIds(path, items[0].MessageId, items[0].ContainerId + 1, out string _));
                    }

                    // A store whose messages have no body column, and a store file that is not there.
                    IList<StandIn.SampleStore.Item> first = StandIn.SampleStore.Write(path, false);
                    // Pooling is off so the file is released when the connection is disposed,
                    // before the window reads the store again.
                    using (SqliteConnection conn = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
                    {
                        conn.Open();
                        using (SqliteCommand command = new SqliteCommand("ALTER TABLE Messages RENAME COLUMN Body TO Note", conn))
                            command.ExecuteNonQuery();
                    }
                    string missing = Path.Combine(folder, "missing.db");
                    // The message row is still there, but with the Body column renamed no body is
                    // found, so the read fails.
                    Assert.False(window.TryReadMessageByIds(path, first[0].MessageId, first[0].ContainerId, out string _));
                    Assert.False(window.TryReadMessageByIds(missing, first[0].MessageId, first[0].ContainerId, out string _));
                    // Reading a missing path must not leave a new empty store there, as opening
                    // with Microsoft.Data.Sqlite's default mode would create the file.
                    Assert.False(File.Exists(missing));
                }
            });
        }
    }
}
