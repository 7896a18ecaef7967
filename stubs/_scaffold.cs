namespace Aspose.Email { class _S{} }
namespace Aspose.Email.Clients { class _S{} }
namespace Aspose.Email.Clients.Exchange { class _S{} }
namespace Aspose.Email.Clients.Exchange.WebService { class _S{} }
namespace Aspose.Email.Clients.Graph { class _S{} }
namespace Aspose.Email.Clients.Imap { class _S{} }
namespace Aspose.Email.Clients.Pop3 { class _S{} }
namespace Aspose.Email.Clients.Smtp { class _S{} }
namespace Aspose.Email.Mapi { class _S{} }
namespace Aspose.Email.Storage.Mbox { class _S{} }
namespace Aspose.Email.Storage.Pst { class _S{} }
namespace Aspose.Email.Calendar { class _S{} }
namespace Aspose.Email.PersonalInfo { class _S{} }
namespace Aspose.Words { class _S{} }
namespace Chilkat { class _S{} }
namespace Domino { class _S{} }
namespace Google.Apis.Auth.OAuth2 { class _S{} }
namespace Google.Apis.Gmail.v1 { class _S{} }
namespace Google.Apis.Gmail.v1.Data { class _S{} }
namespace Google.Apis.PeopleService.v1 { class _S{} }
namespace Google.Apis.PeopleService.v1.Data { class _S{} }
namespace Google.Apis.Services { class _S{} }
namespace Google.Apis.Util.Store { class _S{} }
namespace MailBee { class _S{} }
namespace MailBee.ImapMail { class _S{} }
namespace MailBee.Mime { class _S{} }
namespace Microsoft.Identity.Client { class _S{} }
namespace NReco { class _S{} }
namespace NReco.PdfGenerator { class _S{} }
namespace Aspose.Email { public class MailMessage{} public class Attachment{} public class MailAddress{} public class AlternateView{} public class LinkedResource{} public class License{} }
namespace Aspose.Email.Clients { public class OAuthToken{} public interface ITokenProvider{} public class OAuthNetworkCredential{} }
namespace Aspose.Email.Mapi { public class MapiMessage{} public class MapiContact{} public class MapiCalendar{} public class MapiRecipientCollection{} public class MapiAttachment{} }
namespace Aspose.Email.Clients.Graph { public interface IGraphClient{} public class FolderInfoCollection{} public class GraphClient{} }
namespace Aspose.Email.Clients.Exchange { public class ExchangeFolderInfo{} public class ExchangeMailboxInfo{} }
namespace Aspose.Email.Clients.Exchange.WebService { public interface IEWSClient{} public class EWSClient{} }
namespace Aspose.Email.Clients.Imap { public class ImapClient{} }
namespace Aspose.Email.Storage.Pst { public class FolderInfo{} public class PersonalStorage{} }
namespace Aspose.Email.PersonalInfo { public class Contact{} }
namespace Microsoft.Identity.Client { public interface IPublicClientApplication{} public class AuthenticationResult{} }
namespace Google.Apis.Auth.OAuth2 { public class UserCredential{} }
namespace Google.Apis.Gmail.v1 { public class GmailService{} }
namespace Chilkat { public class Zip{} public class ZipEntry{} public class Tar{} public class Imap{} }
