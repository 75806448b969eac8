/*
 * The JSON writer and converter table JsonReflector uses. JsonBuilder appends raw JSON text,
 * putting the commas between an object's members and an array's items itself; Value takes text
 * that is already JSON. JsonTypeConverters holds the converters registered per type and writes
 * primitives and strings as JSON.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace cydarel.proto.utils
{
    public class JsonBuilder
    {
        private readonly StringBuilder mText = new StringBuilder();
        // One entry per open object or array: whether it has a member yet.
        private readonly Stack<bool> mHasItems = new Stack<bool>();
        private bool mAfterName;

        public void BeginObject() { Separate(); mText.Append('{'); mHasItems.Push(false); }
        public void EndObject() { mText.Append('}'); mHasItems.Pop(); }
        public void BeginArray() { Separate(); mText.Append('['); mHasItems.Push(false); }
        public void EndArray() { mText.Append(']'); mHasItems.Pop(); }

        public void Name(string name)
        {
            Separate();
            mText.Append(JsonTypeConverters.EscapedString(name)).Append(':');
            mAfterName = true;
        }

        public void Value(string json)
        {
            Separate();
            mText.Append(json);
        }

        public string GetString() { return mText.ToString(); }

        private void Separate()
        {
            if (mAfterName) { mAfterName = false; return; }
            if (mHasItems.Count == 0) return;
            if (mHasItems.Peek()) mText.Append(',');
            mHasItems.Pop();
            mHasItems.Push(true);
        }
    }

    public class JsonTypeConverters
    {
        private readonly Dictionary<Type, JsonSerialiser> mConverters = new Dictionary<Type, JsonSerialiser>();

        public void Add(Type type, JsonSerialiser converter) { mConverters[type] = converter; }
        public bool HasOverride(Type type) { return mConverters.ContainsKey(type); }
        public string Serialise(object obj) { return mConverters[obj.GetType()].Convert(obj); }

        /// <summary>A primitive, string or null value as JSON; other values as their text in quotes.</summary>
        public static string SerialiseValueType(object value)
        {
            if (value == null) return "null";
            if (value is bool) return (bool)value ? "true" : "false";
            if (value is string || value is char || value is Enum) return EscapedString(value.ToString());
            var formattable = value as IFormattable;
            if (value.GetType().IsPrimitive && formattable != null) return formattable.ToString(null, CultureInfo.InvariantCulture);
            return EscapedString(value.ToString());
        }

        public static string EscapedString(string text)
        {
            if (text == null) return "null";
            var sb = new StringBuilder("\"");
            foreach (var c in text)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.AppendFormat("\\u{0:x4}", (int)c);
                        else sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }
    }
}
