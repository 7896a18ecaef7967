// Plain stand-in for Microsoft's sign-in library (Microsoft.Identity.Client, MSAL). Sign-in is not rebuilt: the
// account that setting WELNELIX_SIGNIN_USER names is the machine's signed-in user, whom every public client knows (a
// silent request for it is answered) and whom the interactive sign-in signs in; a client-credentials request signs
// the application in, and the tokens are those the EWS and Graph stand-ins accept (StandIn.SignIn). No client secret
// is asked for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.Identity.Client
{
    public enum AzureCloudInstance
    {
        AzurePublic,
    }

    public interface IAccount
    {
        string Username { get; }
    }

    public class MsalServiceException : Exception
    {
        public MsalServiceException(string errorMessage) : base(errorMessage)
        {
        }
    }

    public class AuthenticationResult
    {
        internal AuthenticationResult(string user)
        {
            AccessToken = StandIn.SignIn.TokenFor(user);
            Account = new Account(user);
        }

        public string AccessToken { get; }
        public IAccount Account { get; }
    }

    internal sealed class Account : IAccount
    {
        public Account(string username)
        {
            Username = username;
        }

        public string Username { get; }
    }

    public sealed class TokenRequest
    {
        private readonly Func<AuthenticationResult> acquire;

        internal TokenRequest(Func<AuthenticationResult> acquire)
        {
            this.acquire = acquire;
        }

        /// <summary>
        /// The flag is ignored in this stub; in MSAL, true makes the request skip the token cache
        /// and fetch a new token.
        /// </summary>
        public TokenRequest WithForceRefresh(bool forceRefresh) => this;

        public Task<AuthenticationResult> ExecuteAsync() => Task.Run(acquire);
    }

    public interface IPublicClientApplication
    {
        Task<IEnumerable<IAccount>> GetAccountsAsync();
        TokenRequest AcquireTokenSilent(IEnumerable<string> scopes, IAccount account);
        TokenRequest AcquireTokenInteractive(IEnumerable<string> scopes);
    }

    public interface IConfidentialClientApplication
    {
        TokenRequest AcquireTokenForClient(IEnumerable<string> scopes);
    }

    internal sealed class PublicClientApplication : IPublicClientApplication
    {
        private readonly List<IAccount> accounts = new List<IAccount>();

        /// <summary>The machine's user is signed in to the service: every new client knows that account.</summary>
        public PublicClientApplication()
        {
            string user = Environment.GetEnvironmentVariable("WELNELIX_SIGNIN_USER");
            if (!string.IsNullOrWhiteSpace(user))
                accounts.Add(new Account(user));
        }

        public Task<IEnumerable<IAccount>> GetAccountsAsync() => Task.FromResult<IEnumerable<IAccount>>(accounts.ToList());

        public TokenRequest AcquireTokenSilent(IEnumerable<string> scopes, IAccount account) => new TokenRequest(() =>
        {
            // With no matching account MSAL throws MsalUiRequiredException; this stub throws
            // MsalServiceException.
            if (account == null || !accounts.Any(a => a.Username == account.Username))
                throw new MsalServiceException("No account is signed in: an interactive sign-in is needed.");
            return new AuthenticationResult(account.Username);
        });

        public TokenRequest AcquireTokenInteractive(IEnumerable<string> scopes) => new TokenRequest(() =>
        {
            string user = Environment.GetEnvironmentVariable("WELNELIX_SIGNIN_USER");
            if (string.IsNullOrWhiteSpace(user))
                throw new MsalServiceException("The sign-in was cancelled.");
            var result = new AuthenticationResult(user);
            accounts.Clear();
            accounts.Add(result.Account);
            return result;
        });
    }

    internal sealed class ConfidentialClientApplication : IConfidentialClientApplication
    {
        public TokenRequest AcquireTokenForClient(IEnumerable<string> scopes) => new TokenRequest(() => new AuthenticationResult(StandIn.SignIn.ApplicationUser));
    }

    public sealed class PublicClientApplicationBuilder
    {
        private PublicClientApplicationBuilder()
        {
        }

        public static PublicClientApplicationBuilder Create(string clientId) => new PublicClientApplicationBuilder();

        public PublicClientApplicationBuilder WithAuthority(string authorityUri) => this;

        public PublicClientApplicationBuilder WithAuthority(AzureCloudInstance azureCloudInstance, string tenant, bool validateAuthority) => this;

        public PublicClientApplicationBuilder WithRedirectUri(string redirectUri) => this;

        public IPublicClientApplication Build() => new PublicClientApplication();
    }

    public sealed class ConfidentialClientApplicationBuilder
    {
        private ConfidentialClientApplicationBuilder()
        {
        }

        public static ConfidentialClientApplicationBuilder Create(string clientId) => new ConfidentialClientApplicationBuilder();

        public ConfidentialClientApplicationBuilder WithAuthority(Uri authorityUri) => this;

        public ConfidentialClientApplicationBuilder WithRedirectUri(string redirectUri) => this;

        public ConfidentialClientApplicationBuilder WithClientSecret(string clientSecret) => this;

        public IConfidentialClientApplication Build() => new ConfidentialClientApplication();
    }
}
