// Stand-in for the Mixpanel Unity SDK (namespace mixpanel): an analytics sink that keeps the
// tracked events in a list instead of sending them.
using System.Collections.Generic;
using UnityEngine;

namespace mixpanel
{
    public class Value
    {
        readonly object plain;
        readonly Dictionary<string, Value> properties = new Dictionary<string, Value>();

        public Value()
        {
        }

        Value(object plain)
        {
            this.plain = plain;
        }

        public static implicit operator Value(string value) { return new Value(value); }
        public static implicit operator Value(double value) { return new Value(value); }

        public Value this[string key]
        {
            get
            {
                Value value;
                return properties.TryGetValue(key, out value) ? value : null;
            }
            set { properties[key] = value; }
        }

        public IEnumerable<string> Keys { get { return properties.Keys; } }

        public override string ToString()
        {
            if (plain != null) return plain.ToString();
            var parts = new List<string>();
            foreach (var pair in properties) parts.Add(pair.Key + "=" + pair.Value);
            return "{" + string.Join(", ", parts.ToArray()) + "}";
        }
    }

    public class Mixpanel : MonoBehaviour
    {
        public string token;
        public string debugToken;
        public bool trackInEditor;

        /// <summary>Every Track call, in order: the event name and its properties.</summary>
        public static readonly List<KeyValuePair<string, Value>> TrackedEvents = new List<KeyValuePair<string, Value>>();

        static Mixpanel()
        {
            EngineLoop.ResetHooks += () => TrackedEvents.Clear();
        }

        public static void Track(string eventName, Value properties)
        {
            TrackedEvents.Add(new KeyValuePair<string, Value>(eventName, properties));
        }
    }
}
