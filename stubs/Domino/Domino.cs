// Plain stand-in for the Lotus Notes client (the Domino COM objects), a host program that can't run here. The
// session initialises with the password given and reports a version; a database created from a template is a file
// at the path the code gives, holding the folders and documents written into it.
//
// Setting: WELNELIX_NOTES_PASSWORD, the password of the Notes ID the session opens. When it is set, Initialize fails
// unless it is given that password (the program gives none, so any value makes its session fail).
//
// A database file is a SQLite database (over Microsoft.Data.Sqlite) with these tables:
//   info(key, value)                    key "template": the template file the database was created from
//   acl(name, level)                    the GrantAccess entries, level as the ACLLEVEL name
//   folders(name)                       the folders (EnableFolder, PutInFolder); a nested one is "Parent\Child"
//   documents(id)                       one row per saved document (its universal id)
//   items(doc, name, seq, value)        item values as text, one row per value (seq 0, 1, ...); a date is written
//                                       as ISO 8601; a rich-text item is one row holding its text
//   attachments(doc, item, name, data)  the files embedded in a document's rich-text item
//   folder_docs(folder, doc)            the documents each folder holds
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Data.Sqlite;

namespace Domino
{
    public enum ACLLEVEL
    {
        ACLLEVEL_READER = 2,
    }

    public enum EMBED_TYPE
    {
        EMBED_ATTACHMENT = 1454,
    }

    public class NotesSessionClass
    {
        public string NotesVersion { get; private set; }

        public void Initialize(string password)
        {
            string idPassword = Environment.GetEnvironmentVariable("WELNELIX_NOTES_PASSWORD");
            if (idPassword != null && idPassword != password)
                throw new UnauthorizedAccessException("Wrong Password. (Passwords are case sensitive - be sure to use correct upper and lower case.)");
            NotesVersion = "Release 9.0.1";
        }

        /// <summary>
        /// Opens a database by its file name; a template (mailN.ntf) lives in the client's data folder, which
        /// isn't here, so the database is only named until a new one is created from it.
        /// </summary>
        public NotesDatabase GetDatabase(string server, string dbFile, bool createOnFail)
        {
            return new NotesDatabase(dbFile);
        }
    }

    public class NotesDatabase
    {
        public NotesDatabase(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }

        public NotesDatabase CreateFromTemplate(string server, string dbFile, bool inherit, int maxSize)
        {
            string path = dbFile.Replace('\\', Path.DirectorySeparatorChar);
            if (File.Exists(path))
                throw new IOException("Database " + dbFile + " already exists");
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            NotesDatabase database = new NotesDatabase(path);
            database.Run("CREATE TABLE info(key TEXT PRIMARY KEY, value TEXT); CREATE TABLE acl(name TEXT PRIMARY KEY, level TEXT);"
                + " CREATE TABLE folders(name TEXT PRIMARY KEY); CREATE TABLE documents(id TEXT PRIMARY KEY);"
                + " CREATE TABLE items(doc TEXT, name TEXT, seq INTEGER, value TEXT);"
                + " CREATE TABLE attachments(doc TEXT, item TEXT, name TEXT, data BLOB);"
                + " CREATE TABLE folder_docs(folder TEXT, doc TEXT, PRIMARY KEY(folder, doc));"
                + " INSERT INTO info VALUES('template', $p0)", Path.GetFileName(FilePath));
            return database;
        }

        public void GrantAccess(string name, ACLLEVEL level)
        {
            Run("INSERT OR REPLACE INTO acl VALUES($p0, $p1)", name, level.ToString());
        }

        /// <summary>
        /// Makes the folder (a nested one named "Parent\Child") if the database doesn't hold it yet.
        /// </summary>
        public void EnableFolder(string name)
        {
            Run("INSERT OR IGNORE INTO folders VALUES($p0)", name);
        }

        public NotesDocument CreateDocument()
        {
            return new NotesDocument(this);
        }

        internal void Run(string sql, params object[] values)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + FilePath + ";Pooling=False"))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("$p" + i, values[i]);
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// A document: its items are kept until Save writes them into the database.
    /// </summary>
    public class NotesDocument
    {
        private readonly NotesDatabase database;
        private readonly Dictionary<string, object> items = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal NotesDocument(NotesDatabase database)
        {
            this.database = database;
        }

        public string UniversalID { get; } = Guid.NewGuid().ToString("N").ToUpperInvariant();

        /// <summary>
        /// Sets an item to a value: text, a number, a date, or a list of them for a multi-value item.
        /// </summary>
        public void ReplaceItemValue(string name, object value)
        {
            items[name] = value;
        }

        public NotesRichTextItem CreateRichTextItem(string name)
        {
            NotesRichTextItem item = new NotesRichTextItem();
            items[name] = item;
            return item;
        }

        public bool Save(bool force, bool makeResponse, bool markRead)
        {
            database.Run("INSERT OR IGNORE INTO documents VALUES($p0); DELETE FROM items WHERE doc = $p0; DELETE FROM attachments WHERE doc = $p0", UniversalID);
            foreach (KeyValuePair<string, object> item in items)
            {
                NotesRichTextItem richText = item.Value as NotesRichTextItem;
                if (richText != null)
                {
                    database.Run("INSERT INTO items VALUES($p0, $p1, 0, $p2)", UniversalID, item.Key, richText.Text);
                    foreach (KeyValuePair<string, byte[]> file in richText.Files)
                        database.Run("INSERT INTO attachments VALUES($p0, $p1, $p2, $p3)", UniversalID, item.Key, file.Key, file.Value);
                    continue;
                }
                IEnumerable values = item.Value is string || !(item.Value is IEnumerable) ? new[] { item.Value } : (IEnumerable)item.Value;
                int seq = 0;
                foreach (object value in values)
                {
                    string text = value is DateTime ? ((DateTime)value).ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
                    database.Run("INSERT INTO items VALUES($p0, $p1, $p2, $p3)", UniversalID, item.Key, seq++, text ?? string.Empty);
                }
            }
            return true;
        }

        public void PutInFolder(string name, bool createOnFail)
        {
            if (createOnFail)
                database.EnableFolder(name);
            database.Run("INSERT OR IGNORE INTO folder_docs SELECT name, $p1 FROM folders WHERE name = $p0", name, UniversalID);
        }
    }

    public class NotesRichTextItem
    {
        internal string Text { get; private set; } = string.Empty;

        internal List<KeyValuePair<string, byte[]>> Files { get; } = new List<KeyValuePair<string, byte[]>>();

        public void AppendText(string text)
        {
            Text += text;
        }

        /// <summary>
        /// Embeds a copy of the file at source, under name (or the file's own name when name is empty).
        /// </summary>
        public void EmbedObject(EMBED_TYPE type, string className, string source, string name)
        {
            string path = source.Replace('\\', Path.DirectorySeparatorChar);
            Files.Add(new KeyValuePair<string, byte[]>(string.IsNullOrEmpty(name) ? Path.GetFileName(path) : name, File.ReadAllBytes(path)));
        }
    }
}
