// Stand-in for SimpleJSON: JSON.Parse and JSONNode over System.Text.Json.Nodes. A missing node reads as null / 0 / false.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text) => new JSONNode(JsonNode.Parse(text));
    }

    public class JSONNode
    {
        readonly JsonNode node;
        internal JSONNode(JsonNode node) { this.node = node; }
        public JSONNode this[string key] => new JSONNode(node is JsonObject o && o.TryGetPropertyValue(key, out JsonNode v) ? v : null);
        public JSONNode this[int i] => new JSONNode(node is JsonArray a && i >= 0 && i < a.Count ? a[i] : null);
        public int Count => node is JsonArray a ? a.Count : node is JsonObject o ? o.Count : 0;
        /// <summary>
        /// An object or array gives its JSON text here, whereas SimpleJSON's Value is an empty
        /// string for those nodes.
        /// </summary>
        public string Value => node == null ? "" : node is JsonValue v && v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : node.ToJsonString();
        public int AsInt => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;
        public bool AsBool
        {
            get
            {
                if (node == null) return false;
                if (bool.TryParse(Value, out bool b)) return b;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d != 0 : Value != "";
            }
        }
        public static implicit operator string(JSONNode n) => n?.node == null ? null : n.Value;
        public static implicit operator int(JSONNode n) => n == null ? 0 : n.AsInt;
        public override string ToString() => node?.ToJsonString() ?? "";
    }
}
