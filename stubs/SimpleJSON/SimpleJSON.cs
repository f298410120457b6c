// Stand-in for the SimpleJSON library (namespace SimpleJSON); not the real library.
// A small working replacement written from the game's calls: JSON.Parse, JSONNode (indexers, As* conversions,
// implicit string/number conversions, a missing key gives a node that compares == null), JSONClass, JSONArray,
// JSONData. Parsing is handed to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>Parses JSON text; null for null, empty or invalid text.</summary>
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            try {
                var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
                using (JsonDocument doc = JsonDocument.Parse(text, options)) {
                    return FromElement(doc.RootElement);
                }
            } catch (JsonException) {
                return null;
            }
        }

        private static JSONNode FromElement(JsonElement e)
        {
            switch (e.ValueKind) {
                case JsonValueKind.Object:
                    var obj = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject()) obj.Add(p.Name, FromElement(p.Value));
                    return obj;
                case JsonValueKind.Array:
                    var arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray()) arr.Add(FromElement(item));
                    return arr;
                case JsonValueKind.String:
                    return new JSONData(e.GetString());
                case JsonValueKind.Null:
                    return JSONData.CreateNull();
                default: // numbers, true, false: keep the literal
                    return new JSONData(e.GetRawText(), false);
            }
        }
    }

    public class JSONNode
    {
        /// <summary>
        /// Assigning into a missing key's node does nothing here, because JSONLazy keeps this empty
        /// setter. SimpleJSON's lazy node instead creates the object and attaches it to its parent.
        /// </summary>
        public virtual JSONNode this[string key] { get { return new JSONLazy(); } set { } }
        public virtual JSONNode this[int index] { get { return new JSONLazy(); } }
        public virtual string Value { get { return ""; } }
        public virtual int Count { get { return 0; } }

        public virtual void Add(string key, JSONNode item) { }
        public void Add(JSONNode item) { Add("", item); }

        /// <summary>True for a missing key and for a JSON null literal.</summary>
        internal virtual bool IsNullLike { get { return false; } }

        public JSONClass AsObject { get { return this as JSONClass; } }
        public JSONArray AsArray { get { return this as JSONArray; } }

        public int AsInt
        {
            get {
                int i;
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
                double d = AsDouble;
                return d >= int.MinValue && d <= int.MaxValue ? (int)d : 0;
            }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
        }

        public double AsDouble
        {
            get {
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
            }
        }

        public bool AsBool
        {
            get {
                bool b;
                if (bool.TryParse(Value, out b)) return b;
                // Text that is neither true nor false is read as a number here, so "yes" gives
                // false. SimpleJSON's AsBool gives true for any non-empty value.
                return AsDouble != 0.0;
            }
        }

        /// <summary>JSON text.</summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal virtual void WriteTo(StringBuilder sb) { sb.Append("null"); }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s) {
                switch (c) {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        public static implicit operator JSONNode(string s) { return s == null ? null : new JSONData(s); }
        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }
        public static implicit operator JSONNode(int n) { return new JSONData(n); }
        public static implicit operator JSONNode(bool b) { return new JSONData(b); }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = ReferenceEquals(a, null) || a.IsNullLike;
            bool bNull = b == null || (b is JSONNode && ((JSONNode)b).IsNullLike);
            if (aNull || bNull) return aNull && bNull;
            return a.Equals(b);
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }

        public override bool Equals(object obj)
        {
            if (obj == null) return IsNullLike;
            if (ReferenceEquals(this, obj)) return true;
            if (this is JSONData && obj is string) return Value == (string)obj;
            return false;
        }

        public override int GetHashCode() { return base.GetHashCode(); }
    }

    /// <summary>An object: ordered keys.</summary>
    public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        private readonly OrderedDictionary<string, JSONNode> mItems = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get {
                JSONNode n;
                return key != null && mItems.TryGetValue(key, out n) ? n : new JSONLazy();
            }
            set { mItems[key] = value; }
        }

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < mItems.Count ? mItems.GetAt(index).Value : new JSONLazy(); }
        }

        public override int Count { get { return mItems.Count; } }

        public override void Add(string key, JSONNode item)
        {
            if (string.IsNullOrEmpty(key)) key = Guid.NewGuid().ToString();
            mItems[key] = item;
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() { return mItems.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (var kv in mItems) {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, kv.Key);
                sb.Append(':');
                WriteValue(sb, kv.Value);
            }
            sb.Append('}');
        }

        internal static void WriteValue(StringBuilder sb, JSONNode n)
        {
            if (ReferenceEquals(n, null)) sb.Append("null");
            else n.WriteTo(sb);
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> mItems = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < mItems.Count ? mItems[index] : new JSONLazy(); }
        }

        public override JSONNode this[string key] { get { return new JSONLazy(); } set { mItems.Add(value); } }

        public override int Count { get { return mItems.Count; } }

        public override void Add(string key, JSONNode item) { mItems.Add(item); }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < mItems.Count; i++) {
                if (i > 0) sb.Append(',');
                JSONClass.WriteValue(sb, mItems[i]);
            }
            sb.Append(']');
        }
    }

    /// <summary>A leaf: a string, a number, true/false or null.</summary>
    public class JSONData : JSONNode
    {
        private string mValue;
        private bool mIsString;
        private bool mIsNull;

        public JSONData(string value) : this(value, true) { }
        public JSONData(int value) : this(value.ToString(CultureInfo.InvariantCulture), false) { }
        public JSONData(bool value) : this(value ? "true" : "false", false) { }

        internal JSONData(string value, bool isString)
        {
            mValue = value ?? "";
            mIsString = isString;
        }

        internal static JSONData CreateNull()
        {
            var d = new JSONData("null", false);
            d.mIsNull = true;
            return d;
        }

        internal override bool IsNullLike { get { return mIsNull; } }

        public override string Value
        {
            get { return mValue; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            // Numbers and true/false are written bare, giving {"product":5}. SimpleJSON's JSONData
            // writes every value as a quoted string, giving {"product":"5"}.
            if (mIsString) WriteString(sb, mValue);
            else sb.Append(mValue);
        }
    }

    /// <summary>What a missing key or index gives: compares == null, converts to string null.</summary>
    internal class JSONLazy : JSONNode
    {
        internal override bool IsNullLike { get { return true; } }
    }
}
