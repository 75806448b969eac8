// Stand-in for the SimpleJSON members the older sign-in reads: a child by key and a node's text.
// A missing key gives an empty node, whose Value is "", as SimpleJSON's lazy nodes do.
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public partial class JSONNode
    {
        public JSONNode this[string aKey]
        {
            get
            {
                var obj = token as JObject;
                JToken child;
                return new JSONNode(obj != null && obj.TryGetValue(aKey, out child) ? child : JValue.CreateNull());
            }
        }

        public string Value
        {
            get { return token == null || token.Type == JTokenType.Null ? "" : (token is JValue ? token.ToString() : token.ToString(Newtonsoft.Json.Formatting.None)); }
        }
    }
}
