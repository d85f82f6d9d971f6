// Stand-in for Prime31's EtceteraAndroid (Android utilities plugin): the e-mail composer is recorded and printed, nothing is sent.
using UnityEngine;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		public static string lastEmailTo;
		public static string lastEmailSubject;
		public static string lastEmailBody;
		public static bool lastEmailIsHTML;
		public static int emailCount;

		public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
		{
			lastEmailTo = toAddress;
			lastEmailSubject = subject;
			lastEmailBody = text;
			lastEmailIsHTML = isHTML;
			emailCount++;
			EngineHost.Log("[EtceteraAndroid] email composer: to " + toAddress + ", subject \"" + subject + "\", body \"" + text + "\"");
		}
	}
}
