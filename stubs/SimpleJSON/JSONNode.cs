// Stand-in for SimpleJSON's JSONNode, JSONArray, JSONClass and JSONData (outside library).
// A value node keeps its JSON text (a number gives its digits); its ToString() is the value in quotes, whatever its kind,
// which the game strips off again (NodeToString). A missing key or a JSON null reads as null.
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		public virtual JSONNode this[string key] { get { return null; } }
		public virtual JSONNode this[int index] { get { return null; } }
		public virtual string Value { get { return ""; } }
		public virtual int Count { get { return 0; } }
		public JSONArray AsArray { get { return this as JSONArray; } }

		public static implicit operator string(JSONNode node)
		{
			return ReferenceEquals(node, null) ? null : node.Value;
		}

		internal static JSONNode From(JsonElement element)
		{
			switch (element.ValueKind) {
				case JsonValueKind.Object:
					JSONClass obj = new JSONClass();
					foreach (JsonProperty property in element.EnumerateObject()) {
						obj.items[property.Name] = From(property.Value);
					}
					return obj;
				case JsonValueKind.Array:
					JSONArray array = new JSONArray();
					foreach (JsonElement item in element.EnumerateArray()) {
						array.items.Add(From(item));
					}
					return array;
				case JsonValueKind.Null:
					return null;
				case JsonValueKind.String:
					return new JSONData(element.GetString());
				default:
					return new JSONData(element.GetRawText());
			}
		}

		internal static string Quote(string text)
		{
			// Only backslash, quote, newline, carriage return and tab are escaped here, whereas
			// SimpleJSON's own escaping also covers backspace and form feed.
			return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t") + "\"";
		}

		internal static string Text(JSONNode node)
		{
			return ReferenceEquals(node, null) ? "null" : node.ToString();
		}
	}

	public class JSONData : JSONNode
	{
		string data;

		public JSONData(string data)
		{
			this.data = data;
		}

		public override string Value { get { return data; } }

		public override string ToString()
		{
			return Quote(data);
		}
	}

	public class JSONArray : JSONNode
	{
		internal List<JSONNode> items = new List<JSONNode>();

		public override JSONNode this[int index] { get { return index >= 0 && index < items.Count ? items[index] : null; } }
		public override int Count { get { return items.Count; } }

		public override string ToString()
		{
			return "[" + string.Join(",", items.ConvertAll(Text)) + "]";
		}
	}

	public class JSONClass : JSONNode
	{
		internal Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

		public override JSONNode this[string key] { get { JSONNode node; items.TryGetValue(key, out node); return node; } }
		public override int Count { get { return items.Count; } }

		public override string ToString()
		{
			StringBuilder text = new StringBuilder("{");
			foreach (KeyValuePair<string, JSONNode> item in items) {
				text.Append(text.Length > 1 ? "," : "").Append(Quote(item.Key)).Append(':').Append(Text(item.Value));
			}
			return text.Append('}').ToString();
		}
	}
}
