// Stand-in for the JSONObject script (global JSONObject class): parses JSON text, gives fields
// by name, a container's items (list) and a string node's text (str), and prints a node back as
// compact JSON (a string node keeps its quotes).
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

    public static JSONObject Create(string json)
    {
        return new JSONObject(json);
    }

    /// <summary>The items of an array node, or the values of an object node's fields.</summary>
    public System.Collections.Generic.List<JSONObject> list
    {
        get
        {
            var items = new System.Collections.Generic.List<JSONObject>();
            var container = token as JContainer;
            if (container == null) return items;
            foreach (var item in container) items.Add(new JSONObject(item is JProperty ? ((JProperty)item).Value : item));
            return items;
        }
    }

    /// <summary>The text of a string node (without quotes); null for other nodes.</summary>
    public string str
    {
        get { return token.Type == JTokenType.String ? (string)token : null; }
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
