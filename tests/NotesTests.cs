using System;
using System.Collections.Generic;
using System.IO;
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
