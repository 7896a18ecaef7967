// Stand-in for System.Data.OleDb, which Mono does not implement: the OleDb types and members this program calls,
// compiled into the program so that they take the place of System.Data's (warning CS0436), handing on to
// Microsoft.Data.Sqlite. A store file is a SQLite database; "Data Source" of the connection string names it.
// OLE DB's positional "?" parameters are bound in the order they were added, and GetOleDbSchemaTable answers the
// Tables and Columns look-ups from SQLite's own catalogue.
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>The schema sets GetOleDbSchemaTable answers.</summary>
    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Columns = new Guid("c8b52214-5cf3-11ce-ade5-00aa0044773d");
    }

    public sealed class OleDbConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;

        /// <summary>
        /// Keys read: Data Source (the store file), Mode ("Read" opens it read-only) and Password. The store is never
        /// created by opening it, as with OLE DB.
        /// </summary>
        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder given = new DbConnectionStringBuilder { ConnectionString = connectionString };
            SqliteConnectionStringBuilder sqlite = new SqliteConnectionStringBuilder
            {
                DataSource = given.TryGetValue("Data Source", out object source) ? source.ToString() : string.Empty,
                Mode = given.TryGetValue("Mode", out object mode) && mode.ToString().Equals("Read", StringComparison.OrdinalIgnoreCase)
                    ? SqliteOpenMode.ReadOnly : SqliteOpenMode.ReadWrite,
                Pooling = false
            };
            if (given.TryGetValue("Password", out object password))
                sqlite.Password = password.ToString();
            Inner = new SqliteConnection(sqlite.ToString());
        }

        public void Open() => Inner.Open();

        public void Dispose() => Inner.Dispose();

        /// <summary>
        /// Tables: TABLE_NAME and TABLE_TYPE ("TABLE" or "VIEW"), restrictions {catalog, schema, table, type}.
        /// Columns: TABLE_NAME, COLUMN_NAME and ORDINAL_POSITION (from 1), restrictions {catalog, schema, table, column}.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            string Restriction(int i) => restrictions != null && restrictions.Length > i ? restrictions[i] as string : null;

            DataTable result = new DataTable(schema == OleDbSchemaGuid.Columns ? "Columns" : "Tables");
            result.Columns.Add("TABLE_NAME", typeof(string));
            if (schema == OleDbSchemaGuid.Columns)
            {
                result.Columns.Add("COLUMN_NAME", typeof(string));
                result.Columns.Add("ORDINAL_POSITION", typeof(long));
            }
            else if (schema == OleDbSchemaGuid.Tables)
                result.Columns.Add("TABLE_TYPE", typeof(string));
            else
                throw new NotSupportedException("Schema " + schema + " is not answered by the OLE DB stand-in.");

            using (SqliteCommand tables = Inner.CreateCommand())
            {
                tables.CommandText = "SELECT name, upper(type) FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%' ORDER BY name";
                using (SqliteDataReader reader = tables.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string name = reader.GetString(0);
                        if (Restriction(2) != null && !name.Equals(Restriction(2), StringComparison.OrdinalIgnoreCase))
                            continue;
                        if (schema == OleDbSchemaGuid.Tables)
                        {
                            if (Restriction(3) == null || Restriction(3).Equals(reader.GetString(1), StringComparison.OrdinalIgnoreCase))
                                result.Rows.Add(name, reader.GetString(1));
                            continue;
                        }
                        using (SqliteCommand columns = Inner.CreateCommand())
                        {
                            columns.CommandText = "SELECT name, cid + 1 FROM pragma_table_info(@table) ORDER BY cid";
                            columns.Parameters.AddWithValue("@table", name);
                            using (SqliteDataReader column = columns.ExecuteReader())
                            {
                                while (column.Read())
                                {
                                    if (Restriction(3) == null || column.GetString(0).Equals(Restriction(3), StringComparison.OrdinalIgnoreCase))
                                        result.Rows.Add(name, column.GetString(0), column.GetInt64(1));
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
    }

    /// <summary>Parameter values in the order of the command's "?" placeholders; their names are not used.</summary>
    public sealed class OleDbParameterCollection
    {
        internal readonly List<object> Values = new List<object>();

        public void AddWithValue(string parameterName, object value) => Values.Add(value);
    }

    public sealed class OleDbCommand : IDisposable
    {
        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }

        public OleDbConnection Connection { get; set; }

        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public OleDbDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);

        public OleDbDataReader ExecuteReader(CommandBehavior behavior) => new OleDbDataReader(Prepare().ExecuteReader(behavior));

        /// <summary>The first column of the first row, or null when there is no row.</summary>
        public object ExecuteScalar()
        {
            using (SqliteCommand command = Prepare())
                return command.ExecuteScalar();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Numbers the "?" placeholders outside quoted text and identifiers (@p1, @p2, ...) and binds the parameters
        /// to them in order.
        /// </summary>
        private SqliteCommand Prepare()
        {
            StringBuilder sql = new StringBuilder(CommandText.Length + 16);
            char quote = '\0';
            int placeholder = 0;
            foreach (char c in CommandText)
            {
                if (quote != '\0')
                {
                    if (c == quote)
                        quote = '\0';
                }
                else if (c == '\'' || c == '"' || c == '`')
                    quote = c;
                else if (c == '[')
                    quote = ']';
                else if (c == '?')
                {
                    sql.Append("@p").Append(++placeholder);
                    continue;
                }
                sql.Append(c);
            }

            SqliteCommand command = Connection.Inner.CreateCommand();
            command.CommandText = sql.ToString();
            for (int i = 0; i < Parameters.Values.Count; i++)
                command.Parameters.AddWithValue("@p" + (i + 1), Parameters.Values[i] ?? DBNull.Value);
            return command;
        }
    }

    public sealed class OleDbDataReader : IDisposable
    {
        private readonly SqliteDataReader inner;

        internal OleDbDataReader(SqliteDataReader inner)
        {
            this.inner = inner;
        }

        public bool Read() => inner.Read();

        public bool IsDBNull(int ordinal) => inner.IsDBNull(ordinal);

        /// <summary>The type of the value in the current row: string for text, byte[] for a blob, long, double.</summary>
        public Type GetFieldType(int ordinal) => inner.GetFieldType(ordinal);

        public string GetString(int ordinal) => inner.GetString(ordinal);

        public int GetInt32(int ordinal) => inner.GetInt32(ordinal);

        /// <summary>With a null buffer, the length of the whole value.</summary>
        public long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) =>
            inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);

        public void Dispose() => inner.Dispose();
    }
}
