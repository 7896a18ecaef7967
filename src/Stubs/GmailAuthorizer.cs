/*
 * Authorizes a Google account through the installed-app OAuth flow and returns a Gmail client for
 * it. Read-only, label and insert Gmail scopes plus People contacts are requested, and the token
 * is cached in a FileDataStore at dataStorePath. The credential and the access token are handed
 * back through ref parameters.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.PeopleService.v1;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using System.Threading;
using System.Windows.Forms;

namespace Stubs
{
    class GmailAuthorizer
    {
        /// <summary>
        /// Any exception yields null. accessToken and credential keep their old values unless the
        /// failure came after authorization finished.
        /// </summary>
        public static GmailService CreateGmailService(string applicationName, string clientId, string clientSecret, string unusedArg1, string user, string installationPath, string unusedArg3, ref string accessToken, ref UserCredential credential, string dataStorePath)
        {
            try
            {
                string[] scopes = new string[] { GmailService.Scope.GmailReadonly, GmailService.Scope.GmailLabels, GmailService.Scope.GmailInsert, PeopleServiceService.Scope.Contacts };
                // Passing true to FileDataStore makes dataStorePath a full path rather than one
                // relative to the user's application data folder.
                credential = GoogleWebAuthorizationBroker.AuthorizeAsync(new ClientSecrets
                {
                    ClientId = clientId,
                    ClientSecret = clientSecret
                }, scopes, user, CancellationToken.None, new FileDataStore(dataStorePath, true)).Result;
                accessToken = credential.Token.AccessToken;
                return new GmailService(new BaseClientService.Initializer()
                {
                    HttpClientInitializer = credential,
                    ApplicationName = applicationName
                });
            }
            catch
            {
                return null;
            }
        }
    }
}
