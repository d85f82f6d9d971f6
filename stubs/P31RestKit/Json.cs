// Stand-in for Prime31's Json (outside library, P31RestKit): decode/encode through MiniJSON, decodeObject<T> maps plain values
// (or JSON text, or an object of another class) onto the public fields and properties of T.
using System.Collections.Generic;
using System.Text.Json;
using P31RestKit.MiniJSON;

namespace Prime31
{
	public static class Json
	{
		static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

		public static object decode(string json)
		{
			return MiniJson.Deserialize(json);
		}

		public static string encode(object obj)
		{
			return MiniJson.Serialize(obj);
		}

		// rootElement names the member of the top object to map, or null for the whole value.
		public static T decodeObject<T>(object jsonObject, string rootElement)
		{
			string json = jsonObject as string ?? encode(jsonObject);
			if (rootElement != null) {
				json = encode(((Dictionary<string, object>)decode(json))[rootElement]);
			}
			return JsonSerializer.Deserialize<T>(json, Options);
		}
	}
}
