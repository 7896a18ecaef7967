// Shared by the sign-in stand-ins (Microsoft's MSAL and Google's authorization broker): sign-in is not rebuilt, and
// the token a signed-in user gets is one the other stand-ins (the EWS and Graph stand-ins, the local IMAP server for
// the Gmail labels) accept for that user.
using System;
using System.Security.Cryptography;
using System.Text;

namespace StandIn
{
    public static class SignIn
    {
        private const string Prefix = "standin.";

        /// <summary>The account a client-credentials (application) sign-in gets; its token reaches every mailbox.</summary>
        public const string ApplicationUser = "application";

        /// <summary>
        /// The token of a user: the user's address and a keyed hash of it, so that a stand-in can tell whose it is.
        /// Setting WELNELIX_SIGNIN_KEY gives the key (a fixed default otherwise).
        /// </summary>
        public static string TokenFor(string user)
        {
            string name = user.Trim().ToLowerInvariant();
            return Prefix + Convert.ToBase64String(Encoding.UTF8.GetBytes(name)) + "." + Signature(name);
        }

        /// <summary>
        /// The user a token was given to, or null when it is not a token of this stand-in.
        /// </summary>
        public static string UserOf(string token)
        {
            if (token == null || !token.StartsWith(Prefix))
                return null;
            string[] parts = token.Substring(Prefix.Length).Split('.');
            if (parts.Length != 2)
                return null;
            try
            {
                string name = Encoding.UTF8.GetString(Convert.FromBase64String(parts[0]));
                return parts[1] == Signature(name) ? name : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static string Signature(string name)
        {
            string key = Environment.GetEnvironmentVariable("WELNELIX_SIGNIN_KEY") ?? "welnelix-stand-in";
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
                return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(name))).Replace("-", "").ToLowerInvariant();
        }
    }
}
