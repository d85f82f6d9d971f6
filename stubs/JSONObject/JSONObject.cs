// Stand-in for the JSONObject library (outside library): a JSON value parsed through System.Text.Json, built by hand
// (AddField, Add) and printed back. Text that is not JSON gives a NULL object, as the game expects.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<JSONObject> list; // the items of an array, the values of an object
	public List<string> keys;     // the names of an object's values
	public string str;
	public float n;
	public bool b;

	public JSONObject(Type t)
	{
		type = t;
		if (t == Type.OBJECT || t == Type.ARRAY) {
			list = new List<JSONObject>();
			keys = new List<string>();
		}
	}

	public JSONObject(string text)
	{
		try {
			using (JsonDocument document = JsonDocument.Parse(text)) {
				Set(document.RootElement);
			}
		} catch (JsonException) {
			type = Type.NULL;
		}
	}

	JSONObject(JsonElement element)
	{
		Set(element);
	}

	void Set(JsonElement element)
	{
		switch (element.ValueKind) {
			case JsonValueKind.Object:
				type = Type.OBJECT;
				list = new List<JSONObject>();
				keys = new List<string>();
				foreach (JsonProperty property in element.EnumerateObject()) {
					AddField(property.Name, new JSONObject(property.Value));
				}
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				list = new List<JSONObject>();
				keys = new List<string>();
				foreach (JsonElement item in element.EnumerateArray()) {
					Add(new JSONObject(item));
				}
				break;
			case JsonValueKind.String: type = Type.STRING; str = element.GetString(); break;
			case JsonValueKind.Number: type = Type.NUMBER; n = (float)element.GetDouble(); break;
			case JsonValueKind.True: type = Type.BOOL; b = true; break;
			case JsonValueKind.False: type = Type.BOOL; b = false; break;
			default: type = Type.NULL; break;
		}
	}

	public bool HasField(string name)
	{
		return keys != null && keys.Contains(name);
	}

	// A missing field reads as null.
	public JSONObject this[string name] {
		get {
			int index = keys == null ? -1 : keys.IndexOf(name);
			return index < 0 ? null : list[index];
		}
	}

	/// <summary>
	/// The JSONObject library turns a non-array into an array first, but here list must already
	/// exist.
	/// </summary>
	public void Add(JSONObject value)
	{
		list.Add(value);
	}

	/// <summary>
	/// The JSONObject library first turns a non-object into an object and skips a null value. This
	/// stub needs keys to exist already, which only OBJECT and ARRAY objects have, and stores a
	/// null value as given.
	/// </summary>
	public void AddField(string name, JSONObject value)
	{
		keys.Add(name);
		list.Add(value);
	}

	public void AddField(string name, int value)
	{
		JSONObject number = new JSONObject(Type.NUMBER);
		number.n = value;
		AddField(name, number);
	}

	public void AddField(string name, string value)
	{
		JSONObject text = new JSONObject(Type.STRING);
		text.str = value;
		AddField(name, text);
	}

	public string print()
	{
		MemoryStream stream = new MemoryStream();
		using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) {
			Write(writer);
		}
		return Encoding.UTF8.GetString(stream.ToArray());
	}

	void Write(Utf8JsonWriter writer)
	{
		switch (type) {
			case Type.OBJECT:
				writer.WriteStartObject();
				for (int i = 0; i < list.Count; i++) {
					writer.WritePropertyName(keys[i]);
					list[i].Write(writer);
				}
				writer.WriteEndObject();
				break;
			case Type.ARRAY:
				writer.WriteStartArray();
				foreach (JSONObject item in list) {
					item.Write(writer);
				}
				writer.WriteEndArray();
				break;
			case Type.STRING: writer.WriteStringValue(str); break;
			case Type.NUMBER: writer.WriteNumberValue(n); break;
			case Type.BOOL: writer.WriteBooleanValue(b); break;
			default: writer.WriteNullValue(); break;
		}
	}
}
