// Stand-in for Facebook's side of a sign-in (the login dialog, in the SDK or on Facebook's web login
// page): who signs in, and the access tokens issued to them. A token names its Facebook user before
// its first '.', followed by a random part; the backend stand-in reads the user from it, as the real
// backend asks Facebook whose token it is.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public class FacebookAccount
    {
        public string Id;
        public string Name;
    }

    public static class FacebookAccounts
    {
        /// <summary>The person at the login dialog; null means they cancel it.</summary>
        public static FacebookAccount SignInAccount { get; set; }

        public static AccessToken Issue(FacebookAccount account, IEnumerable<string> permissions)
        {
            return new AccessToken
            {
                TokenString = account.Id + "." + Guid.NewGuid().ToString("N"),
                UserId = account.Id,
                Permissions = (permissions ?? Enumerable.Empty<string>()).ToList(),
                ExpirationTime = DateTime.UtcNow.AddDays(60)
            };
        }

        internal static string TokenJson(AccessToken token)
        {
            return "{\"access_token\":\"" + token.TokenString + "\",\"user_id\":\"" + token.UserId + "\",\"granted_permissions\":\""
                + string.Join(",", token.Permissions.ToArray()) + "\"}";
        }

        /// <summary>
        /// Facebook's web login page opened at loginUrl: signs in SignInAccount and answers with the
        /// redirect the page makes, to the loginUrl's redirect_uri with access_token in its query (or
        /// error=access_denied when the person cancels). The web SDK state is left as it was.
        /// </summary>
        public static string WebLogin(string loginUrl)
        {
            var uri = new Uri(loginUrl);
            string redirect = null;
            foreach (var pair in uri.Query.TrimStart('?').Split('&'))
            {
                var eq = pair.IndexOf('=');
                if (eq > 0 && pair.Substring(0, eq) == "redirect_uri") redirect = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            if (redirect == null) throw new ArgumentException("The login URL has no redirect_uri.", "loginUrl");
            var account = SignInAccount;
            if (account == null) return redirect + "?error=access_denied";
            var token = Issue(account, new[] { "public_profile" });
            return redirect + "?access_token=" + Uri.EscapeDataString(token.TokenString);
        }
    }
}
