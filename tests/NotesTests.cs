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
        [Fact]
        public void TickedFoldersAndTheirMessagesGoIntoOneDatabaseNamedAfterTheSourceFolder()
        {
            Support.InFolder(root =>
            {
                // The output path is a folder, and the database is made inside it as source.nsf,
                // named after the source folder.
                List<string> texts = Support.Convert(root, 15, window => Support.Get<TextBox>(window, "outputPathBox").Text = Path.Combine(root, "Mail.nsf"));

                Assert.Equal(StringTable.StringAt581() + StringTable.StringAt582() + Path.Combine(root, "Mail.nsf"), texts[0]);
                // With pooling off, disposing really closes the file, so the temporary folder can
                // be removed afterwards.
                using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(root, "Mail.nsf", "source.nsf") + ";Mode=ReadOnly;Pooling=False"))
                {
                    connection.Open();
                    // This returns the first column of every row as text.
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

                    // Made from the mail template of the session's Notes version, readable by everyone.
                    Assert.Equal(new[] { "mail9.ntf" }, Read("SELECT value FROM info WHERE key = 'template'"));
                    Assert.Equal(new[] { "ACLLEVEL_READER" }, Read("SELECT level FROM acl WHERE name = '-Default-'"));
                    // Each folder is named by its full backslash-joined path, and every parent has
                    // a row of its own.
                    Assert.Equal(new[] { @"sample\alice@example.com", @"sample\alice@example.com\Calendar", @"sample\alice@example.com\Contacts", @"sample\alice@example.com\Drafts",
                        @"sample\alice@example.com\Inbox", @"sample\alice@example.com\Inbox\Projects", @"sample\alice@example.com\Inbox\Projects\2024", @"sample\alice@example.com\Sent Items",
                        @"sample\bob@example.org", @"sample\bob@example.org\Archive", @"sample\bob@example.org\Archive\Old", @"sample\bob@example.org\Inbox" }, Read("SELECT name FROM folders ORDER BY name"));
                    Assert.Equal(new[] { "Meeting agenda", "Welcome to the team" },
                        Read(@"SELECT value FROM items JOIN folder_docs f ON items.doc = f.doc WHERE folder = 'sample\alice@example.com\Inbox' AND name = 'Subject' ORDER BY value"));
                    // Seven memos were written across all folders.
                    Assert.Equal(7, Read("SELECT value FROM items WHERE name = 'Form' AND value = 'Memo'").Count);
                    // Sorting by name descending gives SendTo, PostedDate, From, so memo[1] is the
                    // date.
                    List<string> memo = Read("SELECT value FROM items WHERE name IN ('SendTo', 'PostedDate', 'From') AND doc = (SELECT doc FROM items WHERE value = 'Meeting agenda') ORDER BY name DESC");
                    Assert.Equal(new[] { "Alice Jones <alice@example.com>", "Carol Smith <carol@example.com>" }, new[] { memo[0], memo[2] });
                    Assert.Equal(new DateTimeOffset(2024, 3, 4, 14, 30, 0, TimeSpan.Zero), DateTimeOffset.Parse(memo[1], CultureInfo.InvariantCulture));
                    // Single means the whole database holds exactly one attachment, and its bytes
                    // are read as text.
                    Assert.StartsWith("agenda.txt:1. Budget", Read("SELECT name || ':' || CAST(data AS TEXT) FROM attachments").Single());
                    Assert.Contains("the agenda is attached.", Read("SELECT value FROM items WHERE name = 'Body'").Single(b => b.Contains("agenda")));
                }
            });
        }

        [Fact]
        public void SessionThatCannotInitialiseEndsTheRunWithItsErrorBeforeAnyDatabase()
        {
            // The variable is process-wide, and the finally clears it even when an assertion
            // fails.
            Environment.SetEnvironmentVariable("WELNELIX_NOTES_PASSWORD", "secret");
            try
            {
                Support.InFolder(root => Support.WithWindow(window =>
                {
                    Support.Get<TextBox>(window, "outputPathBox").Text = Path.Combine(root, "Notes.nsf");

                    // The error is the only dialog the call raises.
                    Assert.Equal(new[] { StringTable.StringAt573() }, Support.Answering(() => Support.Call(window, "ConvertNotesDatabases")));
                    // After the failure, the progress label is hidden, the format can be chosen
                    // again, and nothing is left on disk.
                    Assert.False(Support.Get<Label>(window, "progressLabel").Visible);
                    Assert.True(Support.Get<ComboBox>(window, "formatComboBox").Enabled);
                    Assert.Empty(Directory.GetFileSystemEntries(root));
                }));
            }
            finally
            {
                Environment.SetEnvironmentVariable("WELNELIX_NOTES_PASSWORD", null);
            }
        }
    }
}
