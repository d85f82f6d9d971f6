// Stand-in for SimpleJSON's JSON (outside library): parses JSON text through System.Text.Json into a tree of nodes.
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string text)
		{
			using (JsonDocument document = JsonDocument.Parse(text)) {
				return JSONNode.From(document.RootElement);
			}
		}
	}
}
