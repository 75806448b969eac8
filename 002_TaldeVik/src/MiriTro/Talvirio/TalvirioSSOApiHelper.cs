/*
 * The signature block of the Talvirio requests (SSOHeartbeat, GetEntitlement): the request time in
 * ISO 8601 and a signature of that time and the request's fields, keyed with the partner's secret.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace MiriTro.Talvirio
{
    [Serializable]
    public class SigInfo
    {
        public string sig;
        public string timestamp;
    }

    public static class TalvirioSSOApiHelper
    {
        public static string ToIso8601(DateTime date)
        {
            return date.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        }

        // HMAC-SHA256 of the timestamp followed by the fields, each joined with '|', in base 64.
        public static string GenerateSig(DateTime date, string secret, string[] fields)
        {
            var input = ToIso8601(date) + "|" + string.Join("|", fields);
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret ?? string.Empty)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(input)));
            }
        }
    }
}
