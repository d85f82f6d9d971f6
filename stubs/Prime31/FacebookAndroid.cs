// Stand-in for Prime31's FacebookAndroid (Android Facebook plugin): signs in a local user given by settings, no Facebook.
// Settings (environment): FB_USER_ID, FB_USER_NAME (the user; with no FB_USER_ID login fails), FB_FRIENDS and
// FB_INVITABLE_FRIENDS ("id:name,id:name"), FB_PICTURE_URL (avatar address, "{0}" = user id; empty: no avatars).
// The session is cached in a file under Application.persistentDataPath, as the SDK caches its token on the device.
// Dialogs are recorded in `dialogs` and printed; game requests are kept in `AppRequests()` for the graph stand-in, in a file under
// the same folder, so that a recipient signed in on this device later finds them, as Facebook keeps them for him.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Prime31
{
	public static class FacebookAndroid
	{
		public static string userId = Setting("FB_USER_ID");
		public static string userName = Setting("FB_USER_NAME");
		public static string friends = Setting("FB_FRIENDS");
		public static string invitableFriends = Setting("FB_INVITABLE_FRIENDS");
		public static string pictureUrl = Setting("FB_PICTURE_URL");

		public static List<object> dialogs = new List<object>();
		static List<Dictionary<string, object>> _appRequests = new List<Dictionary<string, object>>();
		static string _requestsFrom;

		static string _token;
		static List<string> _permissions = new List<string>();
		static string _loadedFrom;
		static int _requestCount;

		static string Setting(string name)
		{
			return Environment.GetEnvironmentVariable(name) ?? string.Empty;
		}

		static string SessionFile()
		{
			return Path.Combine(Application.persistentDataPath, "facebook_session.txt");
		}

		// Reads the cached session once per data folder and user: line 1 the user id, line 2 the token, line 3 the permissions.
		static void LoadSession()
		{
			string file = SessionFile();
			if (_loadedFrom == file + "\n" + userId)
				return;
			_loadedFrom = file + "\n" + userId;
			_token = null;
			_permissions = new List<string>();
			if (!File.Exists(file))
				return;
			string[] lines = File.ReadAllLines(file);
			if (lines.Length < 3 || lines[0] != userId)
				return;
			_token = lines[1];
			_permissions = new List<string>(lines[2].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
		}

		static void SaveSession()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(SessionFile()));
			File.WriteAllLines(SessionFile(), new string[] { userId, _token, string.Join(",", _permissions.ToArray()) });
		}

		public static void init(bool printDebugLogs)
		{
			LoadSession();
		}

		public static bool isSessionValid()
		{
			LoadSession();
			return !string.IsNullOrEmpty(_token);
		}

		public static string getAccessToken()
		{
			LoadSession();
			return _token ?? string.Empty;
		}

		public static List<string> getSessionPermissions()
		{
			LoadSession();
			return new List<string>(_permissions);
		}

		public static void loginWithReadPermissions(string[] permissions)
		{
			Login(permissions);
		}

		public static void loginWithPublishPermissions(string[] permissions)
		{
			Login(permissions);
		}

		static void Login(string[] permissions)
		{
			LoadSession();
			P31Dispatcher.Later(delegate {
				if (string.IsNullOrEmpty(userId))
				{
					FacebookManager.loginFailed("No Facebook user is set (FB_USER_ID)");
					return;
				}
				_token = "local-token-" + userId;
				foreach (string p in permissions)
					if (!_permissions.Contains(p))
						_permissions.Add(p);
				SaveSession();
				FacebookManager.sessionOpened();
			});
		}

		public static void logout()
		{
			LoadSession();
			_token = null;
			_permissions.Clear();
			if (File.Exists(SessionFile()))
				File.Delete(SessionFile());
		}

		public static void showFacebookShareDialog(FacebookShareContent content)
		{
			dialogs.Add(content);
			EngineHost.Log("[Facebook] share dialog: " + content.contentURL + " \"" + content.quote + "\"");
		}

		// Records the dialog and, for each recipient, an app request from the signed-in user, as Facebook would store them.
		public static void showGameRequestDialog(FacebookGameRequestContent content)
		{
			dialogs.Add(content);
			EngineHost.Log("[Facebook] game request dialog to " + string.Join(",", content.recipients.ToArray()) + ": \"" + content.message + "\" " + content.data);
			List<Dictionary<string, object>> requests = AppRequests();
			foreach (string recipient in content.recipients)
			{
				Dictionary<string, object> request = new Dictionary<string, object>();
				request["id"] = (requests.Count + ++_requestCount) + "_" + recipient;
				request["message"] = content.message;
				request["data"] = content.data;
				request["from"] = User(userId, userName);
				request["to"] = User(recipient, FriendName(recipient));
				requests.Add(request);
			}
			SaveRequests();
		}

		static string RequestsFile()
		{
			return Path.Combine(Application.persistentDataPath, "facebook_requests.txt");
		}

		// The app requests kept on this device, read once per data folder: a line each with the id, the sender's id and name, the
		// recipient's id and name, the message and the data, separated by tabs.
		internal static List<Dictionary<string, object>> AppRequests()
		{
			string file = RequestsFile();
			if (_requestsFrom == file)
				return _appRequests;
			_requestsFrom = file;
			_appRequests = new List<Dictionary<string, object>>();
			if (File.Exists(file))
				foreach (string line in File.ReadAllLines(file))
				{
					string[] f = line.Split('\t');
					if (f.Length < 7)
						continue;
					Dictionary<string, object> request = new Dictionary<string, object>();
					request["id"] = f[0];
					request["from"] = User(f[1], f[2]);
					request["to"] = User(f[3], f[4]);
					request["message"] = f[5];
					request["data"] = f[6];
					_appRequests.Add(request);
				}
			return _appRequests;
		}

		internal static void SaveRequests()
		{
			List<string> lines = new List<string>();
			foreach (Dictionary<string, object> r in AppRequests())
			{
				Dictionary<string, object> from = (Dictionary<string, object>)r["from"];
				Dictionary<string, object> to = (Dictionary<string, object>)r["to"];
				lines.Add(string.Join("\t", new string[] { (string)r["id"], (string)from["id"], (string)from["name"], (string)to["id"], (string)to["name"], (string)r["message"], (string)r["data"] }));
			}
			File.WriteAllLines(RequestsFile(), lines.ToArray());
		}

		internal static Dictionary<string, object> User(string id, string name)
		{
			Dictionary<string, object> user = new Dictionary<string, object>();
			user["id"] = id;
			user["name"] = name;
			return user;
		}

		static string FriendName(string id)
		{
			foreach (string[] f in ParseFriends(friends + "," + invitableFriends))
				if (f[0] == id)
					return f[1];
			return string.Empty;
		}

		// "id:name,id:name" -> [id, name] pairs
		internal static List<string[]> ParseFriends(string setting)
		{
			List<string[]> list = new List<string[]>();
			foreach (string entry in setting.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int colon = entry.IndexOf(':');
				if (colon < 0)
					list.Add(new string[] { entry.Trim(), entry.Trim() });
				else
					list.Add(new string[] { entry.Substring(0, colon).Trim(), entry.Substring(colon + 1).Trim() });
			}
			return list;
		}
	}
}
