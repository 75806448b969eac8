/*
 * Two lookups keyed by a country code. GetForgotPasswordUrl maps a code to a fixed
 * password-recovery page. GetErrorMessage downloads a JSON catalogue of messages and picks the one
 * listed for a country and error code. Both fall back instead of failing: the URL lookup gives an
 * empty string, and the message lookup gives the localized try-again text when an entry is missing
 * or the download or parse fails.
 */
using System;
using UniRx;
using LorraRex;

namespace MiriTro.NortaNor.AuthAPI
{
    public class Utils
    {
        /// <summary>
        /// Matching is exact and case-sensitive, so "ar", an unlisted code or null all give
        /// string.Empty, and callers must check for empty before opening a link.
        /// </summary>
        public static string GetForgotPasswordUrl(string countryCode)
        {
            string forgotUrl = string.Empty;

            if (countryCode != null)
            {
                switch (countryCode)
                {
                    case "AR": //Argentina
                        forgotUrl = "https://ar.tvprovider.example/cuenta/contrasena-olvidada";
                        break;
                    case "CL": //Chile
                        forgotUrl = "https://cl.tvprovider.example/cuenta/contrasena-olvidada";
                        break;
                    case "CO": //Colombia
                        forgotUrl = "https://co.tvprovider.example/cuenta/contrasena-olvidada";
                        break;
                    case "TT": //Caribe (Isla Caribena - aka Los Andes)
                        forgotUrl = "https://caribbean.tvprovider.example/cuenta/contrasena-olvidada";
                        break;
                    case "PE": //Peru
                        forgotUrl = "https://pe.tvprovider.example/cuenta/contrasena-olvidada";
                        break;
                    case "EC": //Ecuador
                        forgotUrl = "https://ec.tvprovider.example/cuenta/contrasena-olvidada";
                        break;
                    case "PR": //Puerto Rico
                        forgotUrl = "https://pr.tvprovider.example/cuenta/contrasena-olvidada";
                        break;
                    case "UY": //Uruguay
                        forgotUrl = "https://uy.tvprovider.example/cuenta/contrasena-olvidada";
                        break;
                    case "VE": //Venezuela
                        forgotUrl = "https://ve.tvprovider.example/cuenta/contrasena-olvidada";
                        break;
                    default:
                        break;
                }
            }
            return forgotUrl;
        }

        /// <summary>
        /// The catalogue is downloaded again on each subscription; nothing here caches it.
        /// </summary>
        public static IObservable<string> GetErrorMessage(string countryCode, string errorCode)
        {
            return ObservableWWW.Get("https://s3.amazonaws.com/example-bucket/json/msgs.json")
                                    .Select(json =>
                                    {
                                        // Starting from the localized fallback means a country or
                                        // code absent from the catalogue still yields a usable
                                        // message.
                                        string message = LocManager.LocalizeString("AUTH_PLEASE_TRY_AGAIN");

                                        JSONObject jsonObject = JSONObject.Create(json);
                                        // The expected shape has the country code as a top-level
                                        // field whose "errors" array holds entries, each with an
                                        // "errcodes" list and an "errorrmessage" string.
                                        if (jsonObject.HasField(countryCode) && jsonObject[countryCode].HasField("errors"))
                                        {
                                            var errorMessages = jsonObject[countryCode];
                                            var errors = errorMessages["errors"];
                                            foreach (var error in errors.list)
                                            {
                                                var errcodes = error["errcodes"];
                                                // The loops never break, so when several entries
                                                // list the same code the last one wins; for example,
                                                // code "101" listed in the first and third entries
                                                // yields the third entry's message.
                                                foreach (var code in errcodes.list)
                                                {
                                                    if (code.str == errorCode)
                                                    {
                                                        message = error["errorrmessage"].str;
                                                        
                                                    }
                                                }
                                            }
                                        }
                                        return message;
                                    })
                                    .Catch((System.Exception e) =>
                                    {
                                        // Any exception, including a network failure or an entry
                                        // lacking the expected fields, becomes the same fallback
                                        // string, so subscribers receive a string rather than an
                                        // error.
                                        return Observable.Return(LocManager.LocalizeString("AUTH_PLEASE_TRY_AGAIN"));
                                    });
        }
    }
}
