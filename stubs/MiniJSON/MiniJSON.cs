// Stand-in for the MiniJSON script (namespace MiniJSON, class Json): Deserialize gives
// List<object> / Dictionary<string, object> / string / long / double / bool / null, Serialize
// writes them back; the parsing and writing is done by Newtonsoft.Json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try { return FromToken(JToken.Parse(json)); }
            catch (JsonException) { return null; }
        }

        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        static object FromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    return ((JObject)token).Properties().ToDictionary(p => p.Name, p => FromToken(p.Value));
                case JTokenType.Array:
                    return token.Children().Select(FromToken).ToList();
                case JTokenType.Integer: return token.Value<long>();
                case JTokenType.Float: return token.Value<double>();
                case JTokenType.Boolean: return token.Value<bool>();
                case JTokenType.Null: case JTokenType.Undefined: return null;
                default: return token.ToString();
            }
        }
    }
}
