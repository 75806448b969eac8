// The older device sign-in of the backend stand-in: a device registers with a TV provider by its
// device id. POST registerdevice/<provider>/ answers {"message":"Authorized","auth_token":...}
// once the device has been signed in with the provider, else {"message":"Not Authorized"};
// POST deregisterdevice/<provider>/ forgets the device's sign-in and answers {"message":"OK"}.
// Both keep the posted form in memory under their path, as every POST does. The provider's own
// sign-in (the browser page at login/<provider>/) is no part of this server: a device is signed in
// only when test code says so (AuthorizeDevice), so by default every device is not authorized.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace TaldeVik.Backend
{
    public partial class BackendServer
    {
        /// <summary>Signed-in devices: "provider/device id" to the token issued for it.</summary>
        readonly Dictionary<string, string> deviceTokens = new Dictionary<string, string>();

        /// <summary>Signs the device in with the provider (what the user does in the provider's page); returns the token issued.</summary>
        public string AuthorizeDevice(string provider, string deviceId)
        {
            var token = Guid.NewGuid().ToString("N");
            lock (deviceTokens)
            {
                deviceTokens[provider.ToLowerInvariant() + "/" + deviceId] = token;
            }
            return token;
        }

        bool DeviceSignIn(HttpListenerRequest request, HttpListenerResponse response, string[] segments)
        {
            if (request.HttpMethod != "POST" || segments.Length != 2 || (segments[0] != "registerdevice" && segments[0] != "deregisterdevice"))
            {
                return false;
            }
            string form;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                form = reader.ReadToEnd();
            }
            var fields = FormToJson(form);
            lock (kept)
            {
                kept[string.Join("/", segments)] = new Document { Body = Encoding.UTF8.GetBytes(fields.ToString(Newtonsoft.Json.Formatting.None)), ContentType = Json };
            }
            var device = segments[1].ToLowerInvariant() + "/" + (string)fields["device_id"];
            var answer = new JObject();
            lock (deviceTokens)
            {
                string token;
                if (segments[0] == "deregisterdevice")
                {
                    deviceTokens.Remove(device);
                    answer["message"] = "OK";
                }
                else if (deviceTokens.TryGetValue(device, out token))
                {
                    answer["message"] = "Authorized";
                    answer["auth_token"] = token;
                }
                else
                {
                    answer["message"] = "Not Authorized";
                }
            }
            Reply(response, 200, Json, Encoding.UTF8.GetBytes(answer.ToString(Newtonsoft.Json.Formatting.None)));
            return true;
        }
    }
}
