/*
 * Defines the shared surface of the node tree, with neutral defaults that subclasses override, and
 * builds trees from text. Parse reads the text with System.Text.Json, and FromElement recurses
 * over the elements into JSONClass, JSONArray and JSONData nodes. Escape is the string escaping
 * that the subclasses' ToString methods apply to keys and values.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>
    /// Base of the JSON tree. A plain node has no children and an empty value; JSONClass, JSONArray
    /// and JSONData override what they hold.
    /// </summary>
    public class JSONNode
    {
        /// <summary>
        /// Base defaults: indexers read as null and drop writes, so only overriding types hold
        /// children.
        /// </summary>
        public virtual JSONNode this[int aIndex] { get { return null; } set { } }

        public virtual JSONNode this[string aKey] { get { return null; } set { } }

        public virtual string Value { get { return string.Empty; } set { } }

        public virtual int Count { get { return 0; } }

        public virtual void Add(string aKey, JSONNode aItem) { }

        public virtual JSONNode Remove(int aIndex) { return null; }

        /// <summary>
        /// Removing by node hands back the argument unchanged.
        /// </summary>
        public virtual JSONNode Remove(JSONNode aNode) { return aNode; }

        public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

        public override string ToString() { return "JSONNode"; }

        public virtual string ToString(string aPrefix) { return "JSONNode"; }

        public virtual void Serialize(BinaryWriter aWriter) { }

        /// <summary>
        /// Objects become JSONClass, arrays JSONArray, and every other value a JSONData holding its
        /// text (numbers as written, true, false and null as words). Comments and trailing commas
        /// are allowed; other malformed text throws JsonException.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            // Every string is copied out by GetString or GetRawText before the using block
            // disposes the document, so the returned tree does not depend on it.
            using (JsonDocument document = JsonDocument.Parse(aJSON, options))
            {
                return FromElement(document.RootElement);
            }
        }

        private static JSONNode FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass obj = new JSONClass();
                    foreach (JsonProperty property in element.EnumerateObject())
                        obj.Add(property.Name, FromElement(property.Value));
                    return obj;
                case JsonValueKind.Array:
                    JSONArray array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                        array.Add(null, FromElement(item));
                    return array;
                case JsonValueKind.String:
                    // GetString undoes JSON escapes, so an escaped \n in the text is stored as a
                    // real newline.
                    return new JSONData(element.GetString());
                default:
                    // Raw text keeps the literal as written: 1.50 stays "1.50", and null becomes
                    // the four-letter text "null", which afterwards reads the same as the string
                    // "null".
                    return new JSONData(element.GetRawText());
            }
        }

        /// <summary>
        /// Only backslash, quote and the five control characters below are escaped; any other
        /// character, including other control characters, is copied as is.
        /// </summary>
        internal static string Escape(string aText)
        {
            StringBuilder result = new StringBuilder();
            foreach (char c in aText)
            {
                switch (c)
                {
                    case '\\': result.Append("\\\\"); break;
                    case '\"': result.Append("\\\""); break;
                    case '\n': result.Append("\\n"); break;
                    case '\r': result.Append("\\r"); break;
                    case '\t': result.Append("\\t"); break;
                    case '\b': result.Append("\\b"); break;
                    case '\f': result.Append("\\f"); break;
                    default: result.Append(c); break;
                }
            }
            return result.ToString();
        }
    }
}
