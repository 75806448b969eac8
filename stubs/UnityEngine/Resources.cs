// Stand-ins for UnityEngine.Resources, TextAsset and JsonUtility. Resources answers first from the
// assets the Host registered (EngineLoop.Assets, e.g. prefabs), then from files under
// Application.dataPath/Resources: "<path>.json" fills a ScriptableObject's serialized fields
// through JsonUtility, and a text file becomes a TextAsset. In that JSON a field that refers to a
// Unity object holds the Resources path of that object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string content;
        readonly byte[] data;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            content = text;
            data = System.Text.Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes)
        {
            data = bytes;
            content = System.Text.Encoding.UTF8.GetString(bytes);
        }

        public string text
        {
            get { return content; }
        }

        public byte[] bytes
        {
            get { return data; }
        }

        public override string ToString()
        {
            return content;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml" };

        static Resources()
        {
            EngineLoop.ResetHooks += () => loaded.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object registered;
            if (EngineLoop.Assets.TryGetValue(path, out registered))
            {
                if (systemTypeInstance.IsInstanceOfType(registered)) return registered;
                var prefab = registered as GameObject;
                if (prefab != null && typeof(Component).IsAssignableFrom(systemTypeInstance)) return prefab.GetComponent(systemTypeInstance);
            }
            var key = systemTypeInstance.FullName + ":" + path;
            Object cached;
            if (loaded.TryGetValue(key, out cached)) return cached;
            var result = LoadFile(path, systemTypeInstance);
            if (result != null) loaded[key] = result;
            return result;
        }

        static Object LoadFile(string path, Type type)
        {
            var basePath = Path.Combine(Path.Combine(Application.dataPath, "Resources"), path);
            if ((typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object)) && File.Exists(basePath + ".json"))
            {
                var json = File.ReadAllText(basePath + ".json");
                var concrete = ScriptType(json) ?? type;
                if (!type.IsAssignableFrom(concrete) || concrete.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(concrete)) return null;
                var so = ScriptableObject.CreateInstance(concrete);
                so.name = Path.GetFileName(path);
                JsonUtility.FromJsonOverwrite(json, so);
                return so;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                var file = TextExtensions.Select(e => basePath + e).FirstOrDefault(File.Exists);
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        /// <summary>The class an asset file names in "m_Script", as Unity's asset files name their script.</summary>
        internal static Type ScriptType(string json)
        {
            var name = (string)JObject.Parse(json)["m_Script"];
            if (string.IsNullOrEmpty(name)) return null;
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var single = Load<T>(path);
            if (single != null) return new[] { single };
            var dir = Path.Combine(Path.Combine(Application.dataPath, "Resources"), path);
            var found = EngineLoop.Assets.Where(p => p.Key.StartsWith(path) && p.Value is T).Select(p => (T)p.Value).ToList();
            if (Directory.Exists(dir))
            {
                foreach (var file in Directory.GetFiles(dir).Select(f => Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/')).Distinct())
                {
                    var asset = Load<T>(file);
                    if (asset != null && !found.Contains(asset)) found.Add(asset);
                }
            }
            return found.ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest { asset = Load<T>(path) };
            request.Complete();
            return request;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            var request = new ResourceRequest { asset = Load(path) };
            request.Complete();
            return request;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return EngineLoop.AllObjects().SelectMany(g => g.components.Cast<Object>().Concat(new Object[] { g })).OfType<T>().ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    public static class JsonUtility
    {
        sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Object.SerializedFields(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                var type = property.PropertyType;
                var element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
                if (typeof(Object).IsAssignableFrom(type)) property.Converter = new ObjectReferenceConverter();
                else if (element != null && typeof(Object).IsAssignableFrom(element)) property.ItemConverter = new ObjectReferenceConverter();
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (typeof(ScriptableObject).IsAssignableFrom(objectType))
                {
                    contract.DefaultCreator = () => ScriptableObject.CreateInstance(objectType);
                }
                return contract;
            }
        }

        /// <summary>A Unity object in the JSON is the Resources path of an asset, or an inline ScriptableObject.</summary>
        sealed class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var token = JToken.Load(reader);
                if (token.Type == JTokenType.Null) return null;
                if (token.Type == JTokenType.String)
                {
                    var asset = Resources.Load((string)token, objectType);
                    if (asset == null) Debug.LogWarning("Resources has no '" + token + "' of type " + objectType.Name);
                    return asset;
                }
                if (token.Type == JTokenType.Object && typeof(ScriptableObject).IsAssignableFrom(objectType))
                {
                    var so = ScriptableObject.CreateInstance(Resources.ScriptType(token.ToString()) ?? objectType);
                    JsonConvert.PopulateObject(token.ToString(), so, Settings);
                    return so;
                }
                return null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var o = value as Object;
                if (o == null) writer.WriteNull();
                else writer.WriteValue(o.name);
            }
        }

        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            return JsonConvert.DeserializeObject(json, type, Settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
        }
    }
}
