// Stand-in for the Amf library's Resolver (outside library): walks a path of keys through Amf3Objects and Amf3Arrays.
namespace Amf
{
	public static class Resolver
	{
		public static object Resolve(object source, string key)
		{
			return Resolve(source, new string[] { key });
		}

		// A key names an object's member, an array's associative entry or (a number) a dense index; a missing step gives null.
		public static object Resolve(object source, string[] path)
		{
			foreach (string key in path) {
				Amf3Object obj = source as Amf3Object;
				Amf3Array array = source as Amf3Array;
				int index;
				if (obj != null) {
					source = obj[key];
				} else if (array != null && array.AssociativeArray.ContainsKey(key)) {
					source = array.AssociativeArray[key];
				} else if (array != null && int.TryParse(key, out index) && index >= 0 && index < array.DenseArray.Count) {
					source = array.DenseArray[index];
				} else {
					return null;
				}
			}
			return source;
		}
	}
}
