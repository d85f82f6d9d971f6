// Stand-in for Prime31's Facebook dialog contents (FacebookShareContent, FacebookGameRequestContent): plain data.
using System.Collections.Generic;

namespace Prime31
{
	public class FacebookShareContent
	{
		public string contentURL;
		public string quote;
	}

	public class FacebookGameRequestContent
	{
		public List<string> recipients;
		public string title;
		public string message;
		public string data;
		public bool frictionlessRequestsEnabled;
	}
}
