// Stand-in for SimpleJSON: parsing hands the text on to Newtonsoft.Json; nodes wrap its tokens.
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public class JSONNode
    {
        internal readonly JToken token;
        internal JSONNode(JToken token) { this.token = token; }
        internal static JSONNode Wrap(JToken t) { return t is JArray ? new JSONArray((JArray)t) : new JSONNode(t); }

        public static JSONNode Parse(string aJSON)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None })
                return Wrap(JToken.ReadFrom(reader));
        }

        // A missing key or index gives an empty node, whose string is null.
        public JSONNode this[string aKey] { get { JObject o = token as JObject; return Wrap(o == null ? null : o[aKey]); } }
        public JSONNode this[int aIndex]
        {
            get { JArray a = token as JArray; return Wrap(a != null && aIndex >= 0 && aIndex < a.Count ? a[aIndex] : null); }
        }
        public string Value
        {
            // For an object or array this returns its compact JSON text, whereas SimpleJSON's own
            // object and array nodes return an empty string.
            get { return token == null ? "" : token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None); }
        }
        public JSONArray AsArray { get { return this as JSONArray; } }
        public static implicit operator string(JSONNode d) { return ReferenceEquals(d, null) || d.token == null ? null : d.Value; }
    }

    public class JSONArray : JSONNode, IEnumerable
    {
        internal JSONArray(JArray array) : base(array) { }
        public IEnumerator GetEnumerator() { foreach (JToken t in (JArray)token) yield return Wrap(t); }
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
    }
}
