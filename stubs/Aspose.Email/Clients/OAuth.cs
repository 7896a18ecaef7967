// Replacement for Aspose.Email's Clients.OAuthToken, ITokenProvider and OAuthNetworkCredential
// with the members this program calls: small holders of an access token.
using System.Net;

namespace Aspose.Email.Clients
{
    /// <summary>An OAuth access token.</summary>
    public class OAuthToken
    {
        public OAuthToken(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    /// <summary>Something that hands out access tokens (the program's Graph token providers).</summary>
    public interface ITokenProvider
    {
        OAuthToken GetAccessToken();
    }

    /// <summary>Credentials that carry an OAuth access token instead of a password.</summary>
    public class OAuthNetworkCredential : NetworkCredential
    {
        public OAuthNetworkCredential(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; }
    }
}

