using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App.Strings;
using Microsoft.Data.Sqlite;
using Xunit;

namespace WelneLix.Tests
{
    public class NotesTests
    {
        /// <summary>
        /// Mode 15 set up as after a scan: one store file under the source folder, the output path in the box.
        /// </summary>
        private static List<string> ConvertToNotes(MainWindow window, string root)
        {
            Support.Get<ComboBox>(window, "formatComboBox").SelectedIndex = 15;
            Support.Set(window, "strSourceDirectory", Path.Combine(root, "source"));
            Support.Set(window, "srcMboxFiles", new List<string> { Path.Combine(root, "source", "Main.store") });
            Support.Set(window, "srchItemDB", new List<TreeNode> { new TreeNode("Main.store") });
            Support.Set(window, "OutputDirectory", root);
            Support.Get<TextBox>(window, "outputPathBox").Text = Path.Combine(root, "Notes.nsf");
            return Support.Answering(() => Support.Call(window, "ConvertNotesDatabases"));
        }

        [Fact]
        public void DatabaseIsCreatedFromTheMailTemplateOfTheNotesVersionWithReadersAccess()
        {
            string root = Path.Combine(Path.GetTempPath(), "notes-" + Guid.NewGuid().ToString("N"));
            try
            {
                Support.WithWindow(window => ConvertToNotes(window, root));

                using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(root, "Notes.nsf", "Main.store.nsf") + ";Mode=ReadOnly;Pooling=False"))
                {
                    connection.Open();
                    SqliteCommand command = connection.CreateCommand();
                    command.CommandText = "SELECT value FROM info WHERE key = 'template'";
                    Assert.Equal("mail9.ntf", command.ExecuteScalar());
                    command.CommandText = "SELECT level FROM acl WHERE name = '-Default-'";
                    Assert.Equal("ACLLEVEL_READER", command.ExecuteScalar());
                }
            }
            finally
            {
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }

        [Fact]
        public void TickedFoldersAndTheirMessagesGoIntoOneDatabaseNamedAfterTheSourceFolder()
        {
            string root = Path.Combine(Path.GetTempPath(), "notes-" + Guid.NewGuid().ToString("N"));
            try
            {
                List<string> texts = ConversionTests.Convert(root, 15, window => Support.Get<TextBox>(window, "outputPathBox").Text = Path.Combine(root, "Mail.nsf"));

                Assert.Equal(StringTable.StringAt581() + StringTable.StringAt582() + Path.Combine(root, "Mail.nsf"), texts[0]);
                using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(root, "Mail.nsf", "source.nsf") + ";Mode=ReadOnly;Pooling=False"))
                {
                    connection.Open();
                    List<string> Read(string sql)
                    {
                        List<string> values = new List<string>();
                        SqliteCommand command = connection.CreateCommand();
                        command.CommandText = sql;
                        using (SqliteDataReader reader = command.ExecuteReader())
                            while (reader.Read())
                                values.Add(reader.GetString(0));
                        return values;
                    }

                    Assert.Equal(new[] { @"sample\alice@example.com", @"sample\alice@example.com\Calendar", @"sample\alice@example.com\Contacts", @"sample\alice@example.com\Drafts",
                        @"sample\alice@example.com\Inbox", @"sample\alice@example.com\Inbox\Projects", @"sample\alice@example.com\Inbox\Projects\2024", @"sample\alice@example.com\Sent Items",
                        @"sample\bob@example.org", @"sample\bob@example.org\Archive", @"sample\bob@example.org\Archive\Old", @"sample\bob@example.org\Inbox" }, Read("SELECT name FROM folders ORDER BY name"));
                    Assert.Equal(new[] { "Meeting agenda", "Welcome to the team" },
                        Read(@"SELECT value FROM items JOIN folder_docs f ON items.doc = f.doc WHERE folder = 'sample\alice@example.com\Inbox' AND name = 'Subject' ORDER BY value"));
                    Assert.Equal(7, Read("SELECT value FROM items WHERE name = 'Form' AND value = 'Memo'").Count);
                    List<string> memo = Read("SELECT value FROM items WHERE name IN ('SendTo', 'PostedDate', 'From') AND doc = (SELECT doc FROM items WHERE value = 'Meeting agenda') ORDER BY name DESC");
                    Assert.Equal(new[] { "Alice Jones <alice@example.com>", "Carol Smith <carol@example.com>" }, new[] { memo[0], memo[2] });
                    Assert.Equal(new DateTimeOffset(2024, 3, 4, 14, 30, 0, TimeSpan.Zero), DateTimeOffset.Parse(memo[1], CultureInfo.InvariantCulture));
                    Assert.StartsWith("agenda.txt:1. Budget", Read("SELECT name || ':' || CAST(data AS TEXT) FROM attachments").Single());
                    Assert.Contains("the agenda is attached.", Read("SELECT value FROM items WHERE name = 'Body'").Single(b => b.Contains("agenda")));
                }
            }
            finally
            {
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }

        [Fact]
        public void SessionThatCannotInitialiseEndsTheRunWithItsErrorBeforeAnyDatabase()
        {
            string root = Path.Combine(Path.GetTempPath(), "notes-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("WELNELIX_NOTES_PASSWORD", "secret");
            try
            {
                Support.WithWindow(window =>
                {
                    Assert.Equal(new[] { StringTable.StringAt573() }, ConvertToNotes(window, root));
                    Assert.False(Support.Get<Label>(window, "progressLabel").Visible);
                    Assert.True(Support.Get<ComboBox>(window, "formatComboBox").Enabled);
                });
                Assert.False(Directory.Exists(Path.Combine(root, "Notes.nsf")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("WELNELIX_NOTES_PASSWORD", null);
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }
    }
}
