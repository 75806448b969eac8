/*
 * Request helpers: adds this device's id and the build's client id to a backend URL's query.
 */
using System;
using TaldeVik.Configuration;

namespace TaldeVik.Utils
{
    public static class WebUtils
    {
        public static string GetURLWithDeviceAndClientIDs(string url)
        {
            var builder = new UriBuilder(new Uri(url));
            var ids = string.Format("device_id={0}&client_id={1}",
                Uri.EscapeDataString(ApplicationState.DeviceID ?? string.Empty),
                Uri.EscapeDataString(ConfigurationManager.BuildConfiguration.ClientId ?? string.Empty));
            var query = builder.Query.TrimStart('?');
            builder.Query = string.IsNullOrEmpty(query) ? ids : query + "&" + ids;
            return builder.Uri.ToString();
        }
    }
}
