// Stand-in for the SimpleJSON script: JSON.Parse reads JSON text into a node (empty text gives
// null); a node prints back as compact JSON.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public partial class JSONNode
    {
        readonly JToken token;

        internal JSONNode(JToken token)
        {
            this.token = token;
        }

        public override string ToString()
        {
            return token.ToString(Formatting.None);
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            return new JSONNode(JToken.Parse(aJSON));
        }
    }
}
