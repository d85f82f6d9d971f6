// Stand-in for the Amf library's Amf3Object (outside library): an AMF3 object, its class name and its members by name.
using System.Collections.Generic;

namespace Amf
{
	public class Amf3Object
	{
		public string ClassName = "";
		public Dictionary<string, object> Properties = new Dictionary<string, object>();

		// A missing member reads as null (the game tests data["quantity"] != null).
		public object this[string key] {
			get { object value; Properties.TryGetValue(key, out value); return value; }
			set { Properties[key] = value; }
		}
	}
}
