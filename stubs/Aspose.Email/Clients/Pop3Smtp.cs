// Replacement for Aspose.Email's Clients.Pop3 and Clients.Smtp namespaces: the program imports
// them (MainWindow.MailboxUploads.cs) but calls none of their types, so they are declared empty.
namespace Aspose.Email.Clients.Pop3 { }

namespace Aspose.Email.Clients.Smtp { }
