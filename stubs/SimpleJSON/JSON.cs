// Stand-in for SimpleJSON: JSON.Parse and JSONNode, with the parsing handed on to System.Text.Json.
// A missing key gives a node that compares equal to null, reads as "" and can be indexed further.
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            try
            {
                return new JSONNode(JsonDocument.Parse(text).RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }

    public class JSONNode
    {
        private static readonly JSONNode Missing = new JSONNode(default(JsonElement));
        private readonly JsonElement _element;

        internal JSONNode(JsonElement element)
        {
            _element = element;
        }

        public JSONNode this[string key]
        {
            get
            {
                JsonElement child;
                if (_element.ValueKind == JsonValueKind.Object && _element.TryGetProperty(key, out child))
                {
                    return new JSONNode(child);
                }
                return Missing;
            }
        }

        public JSONNode this[int index]
        {
            get { return index >= 0 && index < Count ? new JSONNode(_element[index]) : Missing; }
        }

        public int Count
        {
            // An object counts as 0 here, unlike SimpleJSON, where an object's Count is its number
            // of keys.
            get { return _element.ValueKind == JsonValueKind.Array ? _element.GetArrayLength() : 0; }
        }

        public string Value
        {
            get
            {
                switch (_element.ValueKind)
                {
                    case JsonValueKind.String:
                        return _element.GetString();
                    case JsonValueKind.Undefined:
                    case JsonValueKind.Null:
                        return string.Empty;
                    default:
                        return _element.GetRawText();
                }
            }
        }

        public int AsInt
        {
            get
            {
                int value;
                int.TryParse(Value, out value);
                return value;
            }
        }

        public bool AsBool
        {
            get
            {
                bool value;
                bool.TryParse(Value, out value);
                return value;
            }
        }

        public static implicit operator string(JSONNode node)
        {
            return (object)node == null ? null : node.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null)
            {
                return (object)a == null || a._element.ValueKind == JsonValueKind.Undefined || a._element.ValueKind == JsonValueKind.Null;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return this == other;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
