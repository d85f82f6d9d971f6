// Stand-in for Prime31's Facebook (Graph API client) and FacebookMeResult: answers from what the FacebookAndroid stand-in holds
// (its user, its friends settings, the recorded game requests), on the next frame, with no network.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public class FacebookMeResult
	{
		public string id;
		public string name;
		public string first_name;
	}

	public class Facebook
	{
		static Facebook _instance;

		public static Facebook instance
		{
			get
			{
				if (_instance == null)
					_instance = new Facebook();
				return _instance;
			}
		}

		public void getMe(Action<string, FacebookMeResult> completionHandler)
		{
			P31Dispatcher.Later(delegate {
				if (!FacebookAndroid.isSessionValid())
				{
					completionHandler("No open Facebook session", null);
					return;
				}
				FacebookMeResult me = new FacebookMeResult();
				me.id = FacebookAndroid.userId;
				me.name = FacebookAndroid.userName;
				me.first_name = FacebookAndroid.userName.Split(' ')[0];
				completionHandler(null, me);
			});
		}

		public void graphRequest(string path, HTTPVerb verb, Action<string, object> completionHandler)
		{
			graphRequest(path, verb, null, completionHandler);
		}

		public void graphRequest(string path, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			P31Dispatcher.Later(delegate {
				string error = null;
				object result = Answer(path, verb, parameters, ref error);
				completionHandler(error, result);
			});
		}

		// Graph paths the game uses: me/friends, me/invitable_friends, me/apprequests, and POST <request id> with method=delete.
		static object Answer(string path, HTTPVerb verb, Dictionary<string, object> parameters, ref string error)
		{
			if (!FacebookAndroid.isSessionValid())
			{
				error = "No open Facebook session";
				return null;
			}
			// The query string is dropped, so fields, limit and similar Graph options change
			// nothing here, while Facebook applies them.
			path = path.Split('?')[0].Trim('/');
			if (path == "me/friends")
				return Data(Friends(FacebookAndroid.friends));
			if (path == "me/invitable_friends")
				return Data(Friends(FacebookAndroid.invitableFriends));
			if (path == "me/apprequests")
				return Data(FacebookAndroid.AppRequests().FindAll(r => (string)((Dictionary<string, object>)r["to"])["id"] == FacebookAndroid.userId).ConvertAll(r => (object)r));

			bool delete = verb == HTTPVerb.POST && parameters != null && parameters.ContainsKey("method") && parameters["method"].ToString() == "delete";
			if (delete && FacebookAndroid.AppRequests().RemoveAll(r => (string)r["id"] == path) > 0)
			{
				FacebookAndroid.SaveRequests();
				Dictionary<string, object> answer = new Dictionary<string, object>();
				answer["success"] = true;
				return answer;
			}
			// Any other path fails here, including a delete of a request that is not kept, while
			// the Graph API answers many more paths.
			error = "(#803) Some of the aliases you requested do not exist: " + path;
			return null;
		}

		/// <summary>
		/// Lists come back as data alone, without the paging object the Graph API adds beside it.
		/// </summary>
		static Dictionary<string, object> Data(List<object> list)
		{
			Dictionary<string, object> answer = new Dictionary<string, object>();
			answer["data"] = list;
			return answer;
		}

		// Each friend as the Graph API gives it: id, name, picture.data.url
		static List<object> Friends(string setting)
		{
			List<object> list = new List<object>();
			foreach (string[] f in FacebookAndroid.ParseFriends(setting))
			{
				Dictionary<string, object> friend = FacebookAndroid.User(f[0], f[1]);
				Dictionary<string, object> picture = new Dictionary<string, object>();
				picture["url"] = string.IsNullOrEmpty(FacebookAndroid.pictureUrl) ? string.Empty : string.Format(FacebookAndroid.pictureUrl, f[0]);
				Dictionary<string, object> data = new Dictionary<string, object>();
				data["data"] = picture;
				friend["picture"] = data;
				list.Add(friend);
			}
			return list;
		}
	}
}
