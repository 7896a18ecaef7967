// Plain stand-in for Google sign-in (Google.Apis.Auth's authorization broker and user credential, Google.Apis'
// FileDataStore and service initializer). Sign-in is not rebuilt: the user is signed in without a browser and gets
// a token, which the data store keeps under the folder the program names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Util.Store;

namespace Google.Apis.Auth.OAuth2
{
    public class ClientSecrets
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }

    public class TokenResponse
    {
        public string AccessToken { get; set; }
    }

    public class UserCredential
    {
        public UserCredential(string userId, TokenResponse token)
        {
            UserId = userId;
            Token = token;
        }

        public string UserId { get; }
        public TokenResponse Token { get; }
    }

    public static class GoogleWebAuthorizationBroker
    {
        public static Task<UserCredential> AuthorizeAsync(ClientSecrets clientSecrets, IEnumerable<string> scopes, string user, CancellationToken taskCancellationToken, FileDataStore dataStore)
        {
            return Task.Run(() =>
            {
                if (string.IsNullOrWhiteSpace(user))
                    throw new InvalidOperationException("No user to sign in.");
                string token = dataStore.Get(user);
                if (token == null)
                {
                    token = StandIn.SignIn.TokenFor(user);
                    dataStore.Store(user, token);
                }
                return new UserCredential(user, new TokenResponse { AccessToken = token });
            });
        }
    }
}

namespace Google.Apis.Util.Store
{
    public class FileDataStore
    {
        private readonly string folder;

        public FileDataStore(string folder, bool fullPath)
        {
            this.folder = (fullPath ? folder : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), folder)).Replace('\\', Path.DirectorySeparatorChar);
            Directory.CreateDirectory(this.folder);
        }

        private string FileFor(string key) => Path.Combine(folder, "token-" + Uri.EscapeDataString(key));

        internal string Get(string key) => File.Exists(FileFor(key)) ? File.ReadAllText(FileFor(key)) : null;

        /// <summary>
        /// Keeps the raw token text in a file named token- plus the escaped key; Google.Apis'
        /// FileDataStore stores the value serialized as JSON instead.
        /// </summary>
        internal void Store(string key, string value) => File.WriteAllText(FileFor(key), value);
    }
}

namespace Google.Apis.Services
{
    public abstract class BaseClientService
    {
        public class Initializer
        {
            public object HttpClientInitializer { get; set; }
            public string ApplicationName { get; set; }
        }
    }
}
