// Stand-in for Prime31's FacebookManager (Android Facebook plugin): the plugin's static events, raised by the FacebookAndroid stand-in.
using System;

namespace Prime31
{
	public static class FacebookManager
	{
		public static event Action preLoginSucceededEvent;
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action<object> graphRequestCompletedEvent;
		public static event Action<P31Error> graphRequestFailedEvent;

		internal static void sessionOpened()
		{
			if (preLoginSucceededEvent != null) preLoginSucceededEvent();
			if (sessionOpenedEvent != null) sessionOpenedEvent();
		}

		internal static void loginFailed(string message)
		{
			if (loginFailedEvent != null) loginFailedEvent(new P31Error { message = message });
		}
	}
}
