using System;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace utils {
    /// <summary>
    /// A JSON object or value; a missing key reads as null.
    /// </summary>
    public class JSONNode {
        protected readonly JsonNode Node;

        public JSONNode() : this(new JsonObject()) {}

        protected JSONNode(JsonNode node) {
            Node = node;
        }

        internal static JSONNode Wrap(JsonNode node) {
            if (node == null) {
                return null;
            }
            return node is JsonArray ? new JSONArray(node) : new JSONNode(node);
        }

        public JSONNode this[string key] {
            get {
                JsonNode child;
                JsonObject obj = Node as JsonObject;
                return obj != null && obj.TryGetPropertyValue(key, out child) ? Wrap(child) : null;
            }
            set { Node.AsObject()[key] = value.Node.DeepClone(); }
        }

        public virtual int Count {
            get { return Node is JsonObject ? Node.AsObject().Count : 0; }
        }

        public string Value {
            get { return Node.GetValueKind() == JsonValueKind.String ? Node.GetValue<string>() : Node.ToJsonString(); }
        }

        public string GetKey(string key, string def) {
            JSONNode node = this[key];
            return node == null ? def : node.Value;
        }

        public int GetInt(string key, int def) {
            int value;
            return int.TryParse(GetKey(key, string.Empty), out value) ? value : def;
        }

        public bool GetBool(string key, bool def) {
            bool value;
            return bool.TryParse(GetKey(key, string.Empty), out value) ? value : def;
        }

        public T GetEnum<T>(string key, T def) where T : struct {
            T value;
            return Enum.TryParse(GetKey(key, string.Empty), out value) ? value : def;
        }

        /// <summary>
        /// An empty array when the key is missing.
        /// </summary>
        public JSONArray GetArray(string key) {
            return this[key] as JSONArray ?? new JSONArray(new JsonArray());
        }

        public void Add(string key, string value) {
            Node.AsObject()[key] = value;
        }

        public void Add(string key, int value) {
            Node.AsObject()[key] = value;
        }

        public void Add(string key, bool value) {
            Node.AsObject()[key] = value;
        }

        public override string ToString() {
            return Node.ToJsonString();
        }
    }

    public class JSONArray : JSONNode {
        internal JSONArray(JsonNode node) : base(node) {}

        public override int Count {
            get { return Node.AsArray().Count; }
        }

        public JSONNode this[int index] {
            get { return Wrap(Node.AsArray()[index]); }
        }
    }

    public static class JSON {
        public static JSONNode Parse(string text) {
            return JSONNode.Wrap(JsonNode.Parse(text));
        }
    }
}
