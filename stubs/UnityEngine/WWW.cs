// Stand-in for UnityEngine.WWW and WWWForm (Unity engine): real HTTP through System.Net.Http. The request runs at once; the frame
// loop waits for it at the end of the frame, and only then is it done, so a run gives the same result every time. A request for a host
// named in EngineHost.HostRedirects goes to the address given there instead.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		public string url;
		Task<HttpResponseMessage> task;
		bool done;
		byte[] data = new byte[0];
		string err;
		Texture2D tex;
		public Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) {}
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) {}
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Uri uri = new Uri(url);
			string redirect;
			if (EngineHost.HostRedirects.TryGetValue(uri.Host, out redirect)) url = redirect + uri.PathAndQuery;
			HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) request.Content = new ByteArrayContent(postData);
			bool contentType = false;
			if (headers != null)
				foreach (KeyValuePair<string, string> h in headers)
				{
					if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && request.Content != null)
					{
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						contentType = true;
					}
					else if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			if (request.Content != null && !contentType) request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			try
			{
				task = client.SendAsync(request);
				Engine.requests.Add(this);
			}
			catch (Exception e)
			{
				err = e.Message;
				done = true;
			}
		}

		// Called by the frame loop at the end of the frame.
		internal void Finish()
		{
			if (done) return;
			try
			{
				HttpResponseMessage response = task.GetAwaiter().GetResult();
				data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				if (!response.IsSuccessStatusCode) err = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				Exception inner = e.InnerException ?? e;
				err = inner is System.Net.Sockets.SocketException ? "Couldn't connect to host" : inner.Message;
			}
			done = true;
		}

		public bool isDone { get { return done; } }
		public string error { get { return err; } }
		public byte[] bytes { get { return data; } }
		public string text { get { return Encoding.UTF8.GetString(data); } }

		// The downloaded image (its size read from its header); bytes that are no image give Unity's 8x8 placeholder.
		public Texture2D texture
		{
			get
			{
				if (tex == null)
				{
					tex = new Texture2D(8, 8);
					tex.LoadImage(data);
				}
				return tex;
			}
		}

		public void Dispose() { Engine.requests.Remove(this); }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
	}

	public class WWWForm
	{
		List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public Dictionary<string, string> headers = new Dictionary<string, string>();

		public WWWForm() { headers["Content-Type"] = "application/x-www-form-urlencoded"; }

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public byte[] data
		{
			get
			{
				StringBuilder b = new StringBuilder();
				foreach (KeyValuePair<string, string> f in fields)
				{
					if (b.Length > 0) b.Append('&');
					b.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value ?? ""));
				}
				return Encoding.UTF8.GetBytes(b.ToString());
			}
		}
	}
}
