using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Windows.Forms;

namespace WelneLix
{
    // Parts that later work completes; each throws until then.
    public partial class MainWindow
    {
        private void ReadFolderStructure(int itemType, Aspose.Email.Storage.Pst.FolderInfo pstFolder, string destinationPath, string sourceFile, string name, Aspose.Email.Clients.Exchange.ExchangeFolderInfo targetFolder, Aspose.Email.Clients.Imap.ImapClient imapClient, Chilkat.Imap chilkatImap, MailBee.ImapMail.Imap mailBeeImap, string relativeFolderPath, TreeNode node)
        {
            throw new NotImplementedException();
        }

        private void ConnectDB(string databasePath, ref StreamWriter log, string password, bool readOnly, string displayPath, int accountId, int containerId, bool loadMessages)
        {
            throw new NotImplementedException();
        }

        private OleDbConnection ConnectMBox(string databasePath)
        {
            throw new NotImplementedException();
        }

        private void DisplayChildTreeView(TreeNode node, int parentContainerId, int accountId)
        {
            throw new NotImplementedException();
        }

        private static string GetTableColumnFromOtherItems(OleDbConnection conn, string table, string[] candidates)
        {
            throw new NotImplementedException();
        }

        private static string GetTableColumnFromOtherItems(OleDbConnection conn, string[] tables, Dictionary<string, string[]> columns)
        {
            throw new NotImplementedException();
        }

        private static string GetTableColumnFromOtherItems(OleDbConnection conn, string[] tables, Dictionary<string, string[]> columns, string[] candidateTables)
        {
            throw new NotImplementedException();
        }

        private static bool A(OleDbConnection conn, string folderName, string[] tables, Dictionary<string, string[]> columnMap)
        {
            throw new NotImplementedException();
        }

        private static bool IsRegistryKeyPresent(string keyPath)
        {
            throw new NotImplementedException();
        }
    }

    public sealed class DatabasePathMatcher
    {
        public string DatabasePath { get; set; }

        public bool MatchesDatabasePath(MainWindow.StoreDBContainersTable container)
        {
            throw new NotImplementedException();
        }
    }

    public sealed class ContainerHelpers
    {
        public static readonly ContainerHelpers Instance = new ContainerHelpers();

        public int GetAccountId(MainWindow.StoreDBContainersTable container)
        {
            throw new NotImplementedException();
        }
    }

    public static class Startup
    {
        public static bool boolP1;
        public static string doubleSeperator = string.Empty;
    }

    public static class EmbeddedData
    {
        public static string B() => throw new NotImplementedException();
        public static byte[] K() => throw new NotImplementedException();
        public static byte[] l() => throw new NotImplementedException();
        public static byte[] L() => throw new NotImplementedException();
        public static byte[] R() => throw new NotImplementedException();
        public static byte[] q() => throw new NotImplementedException();
        public static byte[] F() => throw new NotImplementedException();
        public static byte[] k() => throw new NotImplementedException();
        public static byte[] M() => throw new NotImplementedException();
    }
}
