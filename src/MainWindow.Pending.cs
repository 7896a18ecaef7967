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

    }
}
