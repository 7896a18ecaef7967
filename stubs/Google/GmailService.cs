// Replacement for Google.Apis.Gmail.v1 and Google.Apis.PeopleService.v1 with the members this program calls. The Gmail
// server can't be had: a user's labels are the folders of the IMAP server that the Gmail host name reaches (see
// StandIn.ImapEndpoint), signed in with the user's token over SASL XOAUTH2, as Gmail's IMAP takes it.
using System.Collections.Generic;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Services;
using MailKit;

namespace Google.Apis.Gmail.v1
{
    public class GmailService : BaseClientService
    {
        public static class Scope
        {
            public const string GmailReadonly = "https://www.googleapis.com/auth/gmail.readonly";
            public const string GmailLabels = "https://www.googleapis.com/auth/gmail.labels";
            public const string GmailInsert = "https://www.googleapis.com/auth/gmail.insert";
        }

        /// <summary>The host and port whose IMAP server holds the labels.</summary>
        public const string ImapHost = "imap.gmail.com";
        public const int ImapPort = 993;

        public GmailService(Initializer initializer)
        {
            Credential = initializer.HttpClientInitializer as UserCredential;
            Users = new UsersResource(this);
        }

        internal UserCredential Credential { get; }

        public UsersResource Users { get; }

        public class UsersResource
        {
            internal UsersResource(GmailService service)
            {
                Labels = new LabelsResource(service);
            }

            public LabelsResource Labels { get; }

            public class LabelsResource
            {
                private readonly GmailService service;

                internal LabelsResource(GmailService service)
                {
                    this.service = service;
                }

                public ListRequest List(string userId) => new ListRequest(service, userId);

                public class ListRequest
                {
                    private readonly GmailService service;
                    private readonly string userId;

                    internal ListRequest(GmailService service, string userId)
                    {
                        this.service = service;
                        this.userId = userId;
                    }

                    public ListLabelsResponse Execute()
                    {
                        string user = userId == "me" || string.IsNullOrEmpty(userId) ? service.Credential.UserId : userId;
                        var response = new ListLabelsResponse { Labels = new List<Label>() };
                        using (var client = new MailKit.Net.Imap.ImapClient())
                        {
                            StandIn.ImapEndpoint.Connect(client, StandIn.ImapEndpoint.Resolve(ImapHost, ImapPort, true));
                            // The access token is sent as it stands and is never refreshed here,
                            // unlike the library's requests, which refresh an expired token first.
                            client.Authenticate(new MailKit.Security.SaslMechanismOAuth2(user, service.Credential.Token.AccessToken));
                            foreach (IMailFolder folder in client.GetFolders(client.PersonalNamespaces[0]))
                                response.Labels.Add(new Label { Id = folder.FullName, Name = folder.FullName });
                            client.Disconnect(true);
                        }
                        return response;
                    }
                }
            }
        }
    }
}

namespace Google.Apis.Gmail.v1.Data
{
    public class Label
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class ListLabelsResponse
    {
        public IList<Label> Labels { get; set; }
    }
}

namespace Google.Apis.PeopleService.v1
{
    public class PeopleServiceService
    {
        public static class Scope
        {
            public const string Contacts = "https://www.googleapis.com/auth/contacts";
        }
    }
}

namespace Google.Apis.PeopleService.v1.Data
{
}
