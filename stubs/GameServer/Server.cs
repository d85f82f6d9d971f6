// Stand-in for the game's server (outside service): an HttpListener on localhost serving the REST API, the AMF gateway, stats, resources and cross-promotion.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace GameServer
{
	public class Server
	{
		public const string API_SECRET = "atlantis-local-secret";

		public State State;
		public RestApi Rest;
		public AmfGateway Gateway;
		public int Port;
		// Each request served, with the AMF call's target (the program prints them; tests leave it silent).
		public TextWriter Log = TextWriter.Null;

		HttpListener _listener;
		Thread _thread;

		public Server() : this(Path.Combine(AppContext.BaseDirectory, "Data")) {}

		public Server(string dataDir)
		{
			State = new State(dataDir);
			Rest = new RestApi(State, API_SECRET);
			Gateway = new AmfGateway(State);
		}

		// Players keyed by guest device id or Facebook uid.
		public Dictionary<string, Player> Players { get { return State.Players; } }

		// Sent as config LEVELS_VERSION; the game downloads the levels again when its saved "levels_version" differs.
		public string LevelsVersion {
			get { return State.LevelsVersion; }
			set { State.LevelsVersion = value; }
		}

		public string BaseUrl { get { return "http://localhost:" + Port; } }

		public void Start(int port)
		{
			Port = port;
			Gateway.BaseUrl = BaseUrl;
			_listener = new HttpListener();
			_listener.Prefixes.Add("http://localhost:" + port + "/");
			_listener.Start();
			_thread = new Thread(Loop);
			_thread.IsBackground = true;
			_thread.Start();
		}

		public void Stop()
		{
			if (_listener == null) return;
			_listener.Stop();
			_listener.Close();
			_listener = null;
		}

		void Loop()
		{
			HttpListener listener = _listener;
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = listener.GetContext();
				} catch (Exception) {
					return; // stopped
				}
				ThreadPool.QueueUserWorkItem(_ => Serve(context));
			}
		}

		void Serve(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			try {
				byte[] body;
				using (MemoryStream ms = new MemoryStream()) {
					request.InputStream.CopyTo(ms);
					body = ms.ToArray();
				}
				string path = request.Url.AbsolutePath;
				string origin = "http://" + request.Url.Authority;
				int status;
				string contentType;
				byte[] answer;
				string call = path;
				lock (State) {
					if (path == "/gateway.php" && request.HttpMethod == "POST") {
						bool ok;
						answer = Gateway.Handle(body, out ok);
						status = ok ? 200 : 500;
						contentType = "application/x-amf";
						call += " " + Gateway.LastTarget;
					} else {
						RestAnswer rest = Rest.Handle(request.HttpMethod, path, Form(request, body), origin);
						status = rest.Status;
						contentType = rest.ContentType;
						answer = rest.Body;
					}
					Log.WriteLine(request.HttpMethod + " " + call + " -> " + status);
					Log.Flush();
				}
				response.StatusCode = status;
				response.ContentType = contentType;
				response.ContentLength64 = answer.Length;
				response.OutputStream.Write(answer, 0, answer.Length);
			} catch (Exception e) {
				byte[] error = Encoding.UTF8.GetBytes("{\"error\":" + System.Text.Json.JsonSerializer.Serialize(e.Message) + "}");
				response.StatusCode = 500;
				response.ContentType = "application/json";
				response.OutputStream.Write(error, 0, error.Length);
			} finally {
				response.Close();
			}
		}

		// Form fields of a POST (urlencoded or multipart, as WWWForm sends them), else of the query.
		static Dictionary<string, string> Form(HttpListenerRequest request, byte[] body)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			string type = request.ContentType ?? "";
			if (type.StartsWith("multipart/form-data")) {
				string boundary = "--" + type.Substring(type.IndexOf("boundary=") + 9).Trim('"');
				string text = Encoding.UTF8.GetString(body);
				foreach (string part in text.Split(boundary)) {
					int dataAt = part.IndexOf("\r\n\r\n");
					if (dataAt < 0) continue;
					Match name = Regex.Match(part.Substring(0, dataAt), "name=\"?([^\";\r\n]*)");
					if (!name.Success) continue;
					string value = part.Substring(dataAt + 4);
					if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
					form[name.Groups[1].Value] = value;
				}
				return form;
			}
			string query = request.HttpMethod == "POST" ? Encoding.UTF8.GetString(body) : request.Url.Query.TrimStart('?');
			foreach (string pair in query.Split('&')) {
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string key = eq < 0 ? pair : pair.Substring(0, eq);
				string value = eq < 0 ? "" : pair.Substring(eq + 1);
				form[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
			}
			return form;
		}
	}
}
