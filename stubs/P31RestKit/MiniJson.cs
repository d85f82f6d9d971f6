// Stand-in for P31RestKit's MiniJSON (outside library): JSON text to and from plain values
// (Dictionary<string, object>, List<object>, string, double, bool, null) through System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace P31RestKit.MiniJSON
{
	public static class MiniJson
	{
		static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

		public static object Deserialize(string json)
		{
			using (JsonDocument document = JsonDocument.Parse(json)) {
				return Value(document.RootElement);
			}
		}

		// Objects of other classes are written with their public fields and properties.
		public static string Serialize(object value)
		{
			return JsonSerializer.Serialize(value, value == null ? typeof(object) : value.GetType(), Options);
		}

		static object Value(JsonElement element)
		{
			switch (element.ValueKind) {
				case JsonValueKind.Object:
					Dictionary<string, object> obj = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject()) {
						obj[property.Name] = Value(property.Value);
					}
					return obj;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray()) {
						list.Add(Value(item));
					}
					return list;
				case JsonValueKind.String: return element.GetString();
				case JsonValueKind.Number: return element.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
