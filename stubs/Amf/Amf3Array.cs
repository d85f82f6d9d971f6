// Stand-in for the Amf library's Amf3Array (outside library): an AMF3 array, with its dense (indexed) and associative (named) parts.
using System.Collections.Generic;

namespace Amf
{
	public class Amf3Array
	{
		public List<object> DenseArray = new List<object>();
		public Dictionary<string, object> AssociativeArray = new Dictionary<string, object>();
	}
}
