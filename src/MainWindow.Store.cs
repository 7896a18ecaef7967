using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;

namespace WelneLix
{
    /// <summary>
    /// Opening a store and reading its folders into the tree. A store file holds the tables
    /// Containers (ContainerID, ParentID, AccountID, Label): the folders, where a container with
    /// ParentID 0 is the account itself, labelled with its address; Messages (MessageID,
    /// ContainerID, Subject, Received, and Body when the bodies are kept in the same table); and
    /// Bodies (MessageID, Body) when they are kept apart. An item's body is read with
    /// TryReadMessageByIds(connection, MessageID, ContainerID).
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Replaces containerTables with the containers of the store at databasePath, only those of
        /// one account or one container when accountId or containerId is not -1. A store that
        /// cannot be opened or read leaves containerTables empty, and the reason goes to log when
        /// there is one. Items are not held in memory but read one at a time by
        /// TryReadMessageByIds, so loadMessages has nothing to fill here.
        /// </summary>
        private void ConnectDB(string databasePath, ref StreamWriter log, string password, bool readOnly, string displayPath, int accountId, int containerId, bool loadMessages)
        {
            containerTables.Clear();
            try
            {
                using (OleDbConnection conn = new OleDbConnection(StoreConnectionString(databasePath, password, readOnly)))
                {
                    conn.Open();
                    using (OleDbCommand cmd = new OleDbCommand("SELECT ContainerID, ParentID, AccountID, Label FROM Containers ORDER BY ContainerID", conn))
                    using (OleDbDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            StoreDBContainersTable container = new StoreDBContainersTable
                            {
                                szDBPath = databasePath,
                                iContainerID = reader.GetInt32(0),
                                iParentContainerID = reader.GetInt32(1),
                                iAccountID = reader.GetInt32(2),
                                szLabel = reader.GetString(3)
                            };
                            if ((accountId == -1 || container.iAccountID == accountId) && (containerId == -1 || container.iContainerID == containerId))
                            {
                                containerTables.Add(container);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log?.WriteLine(displayPath + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Opens the store at databasePath for reading; null when it cannot be opened.
        /// </summary>
        private OleDbConnection OpenStore(string databasePath)
        {
            OleDbConnection conn = new OleDbConnection(StoreConnectionString(databasePath, string.Empty, true));
            try
            {
                conn.Open();
                return conn;
            }
            catch
            {
                conn.Dispose();
                return null;
            }
        }

        private static string StoreConnectionString(string databasePath, string password, bool readOnly)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder["Data Source"] = databasePath;
            if (readOnly)
            {
                builder["Mode"] = "Read";
            }
            if (!string.IsNullOrEmpty(password))
            {
                builder["Password"] = password;
            }
            return builder.ConnectionString;
        }

        /// <summary>
        /// Adds below node, on the UI thread, the containers of the account whose parent is
        /// parentContainerId, each with its own subfolders. A top container (parent 0) is the
        /// account and gets the account icon. Each node is ticked and keeps its container row in
        /// Tag: store file, account and container id for the conversion.
        /// </summary>
        private void DisplayChildTreeView(TreeNode node, int parentContainerId, int accountId)
        {
            foreach (StoreDBContainersTable container in containerTables.Where(c => c.iAccountID == accountId && c.iParentContainerID == parentContainerId).ToList())
            {
                if (scanStopRequested)
                {
                    return;
                }

                int image = parentContainerId == 0 ? 6 : 19;
                int selectedImage = parentContainerId == 0 ? 6 : 20;
                sourceTreeView.Invoke(new AddNodeHandler(AddTreeNode), new object[] { node, container.szLabel, image, selectedImage });
                TreeNode added = lastAddedNode;
                added.Tag = container;

                DisplayChildTreeView(added, container.iContainerID, accountId);
            }
        }

        /// <summary>
        /// The first of the candidate names (in their order, case ignored) that is a column of
        /// table, spelt as the table spells it; empty when none is.
        /// </summary>
        private static string FindColumn(OleDbConnection conn, string table, string[] candidates)
        {
            DataTable columns = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, table, null });
            foreach (string candidate in candidates)
            {
                foreach (DataRow row in columns.Rows)
                {
                    string column = row["COLUMN_NAME"].ToString();
                    if (string.Equals(column, candidate, StringComparison.OrdinalIgnoreCase))
                    {
                        return column;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The first of candidateTables (in their order, case ignored) that is a table of the store
        /// and has, for each of roles, a column among columns[role]; empty when none has.
        /// </summary>
        private static string FindTable(OleDbConnection conn, string[] roles, Dictionary<string, string[]> columns, string[] candidateTables)
        {
            DataTable tables = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
            foreach (string candidate in candidateTables)
            {
                foreach (DataRow row in tables.Rows)
                {
                    string table = row["TABLE_NAME"].ToString();
                    if (string.Equals(table, candidate, StringComparison.OrdinalIgnoreCase) &&
                        roles.All(role => FindColumn(conn, table, columns[role]).Length > 0))
                    {
                        return table;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// True when one of tables holds a row whose column (the first of columnMap[table] that
        /// the table has) equals folderName.
        /// </summary>
        private static bool AnyTableHoldsFolder(OleDbConnection conn, string folderName, string[] tables, Dictionary<string, string[]> columnMap)
        {
            foreach (string table in tables)
            {
                if (!columnMap.TryGetValue(table, out string[] candidates))
                {
                    continue;
                }

                string column = FindColumn(conn, table, candidates);
                if (column.Length == 0)
                {
                    continue;
                }

                using (OleDbCommand cmd = new OleDbCommand("SELECT COUNT(*) FROM [" + table + "] WHERE [" + column + "] = ?", conn))
                {
                    cmd.Parameters.AddWithValue("@folderName", folderName);
                    if (Convert.ToInt64(cmd.ExecuteScalar()) > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when the key exists below HKEY_LOCAL_MACHINE.
        /// </summary>
        private static bool IsRegistryKeyPresent(string keyPath)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
            {
                return key != null;
            }
        }
    }

    /// <summary>
    /// Tells the containers read from one store file (DatabasePath) from those of others.
    /// </summary>
    public sealed class DatabasePathMatcher
    {
        public string DatabasePath { get; set; }

        public bool MatchesDatabasePath(MainWindow.StoreDBContainersTable container)
        {
            return string.Equals(container.szDBPath, DatabasePath, StringComparison.OrdinalIgnoreCase);
        }
    }

    public sealed class ContainerHelpers
    {
        public static readonly ContainerHelpers Instance = new ContainerHelpers();

        public int GetAccountId(MainWindow.StoreDBContainersTable container)
        {
            return container.iAccountID;
        }
    }

    /// <summary>
    /// Start-up options: copyMessageDates copies a message's date into the sent and received dates of an
    /// uploaded message; doubleSeparator joins an attachment's name and its content id.
    /// </summary>
    public static class Startup
    {
        public static bool copyMessageDates;
        public static string doubleSeparator = "__";
    }
}
