// Stand-in for the JSONObject script (global JSONObject class): parses JSON text, gives fields
// by name and prints a node back as compact JSON (a string node keeps its quotes).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
    readonly JToken token;

    public JSONObject(string json)
    {
        token = string.IsNullOrEmpty(json) ? JValue.CreateNull() : JToken.Parse(json);
    }

    JSONObject(JToken token)
    {
        this.token = token;
    }

    public bool HasField(string name)
    {
        var obj = token as JObject;
        return obj != null && obj[name] != null;
    }

    public JSONObject this[string name]
    {
        get
        {
            var obj = token as JObject;
            var field = obj == null ? null : obj[name];
            return field == null ? null : new JSONObject(field);
        }
    }

    public override string ToString()
    {
        return token.ToString(Formatting.None);
    }
}
