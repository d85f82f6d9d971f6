// The engine stand-in's host part (not Unity API, exists only here): scene setups, the frame loop, what the screen shows, clicks as
// NGUI's camera sends them, the typed command loop, and the settings (persistent data path, screen size, device id).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class EngineHost
	{
		// Settings.
		public static string PersistentDataPath;
		public static int ScreenWidth = 1280;
		public static int ScreenHeight = 800;
		public static string DeviceId;
		public static string Version = "1.0";
		// Hosts whose requests WWW sends to another address instead ("host=http://localhost:8090,..."; UNITY_HOST_REDIRECTS).
		public static Dictionary<string, string> HostRedirects = Redirects(Environment.GetEnvironmentVariable("UNITY_HOST_REDIRECTS") ?? "");

		static Dictionary<string, string> Redirects(string setting)
		{
			Dictionary<string, string> redirects = new Dictionary<string, string>();
			foreach (string pair in setting.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0) redirects[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim().TrimEnd('/');
			}
			return redirects;
		}

		// Where Debug.* lines go (standard error by default) and the errors/exceptions logged since Reset.
		public static TextWriter DebugOutput = System.Console.Error;
		public static List<string> Errors = new List<string>();

		// The run's output (Log, screen); standard output unless Run was given another.
		public static TextWriter Output = System.Console.Out;

		public static string LoadedScene;

		public static void RegisterScene(string name, Action setup) { Engine.scenes[name] = setup; }

		// As Application.LoadLevel: applied at the end of the frame. A name with no setup is an error that names it.
		public static void LoadScene(string name)
		{
			LoadedScene = name;
			if (!Engine.scenes.ContainsKey(name))
			{
				Log("scene \"" + name + "\" is not set up");
				Debug.LogError("scene \"" + name + "\" is not set up");
				return;
			}
			Engine.sceneToLoad = name;
		}

		public static void Frame() { Engine.Frame(); }

		public static void Wait(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / Time.Step - 1e-4);
			for (int i = 0; i < frames; i++) Frame();
		}

		public static void Log(string line) { Output.WriteLine(line); }

		// Destroys everything and resets time, settings' caches and state (tests).
		public static void Reset()
		{
			Engine.Reset();
			Time.Reset();
			Random.Reset();
			PlayerPrefs.Reset();
			Application.openedURLs.Clear();
			Application.loadedLevelName = "";
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			LoadedScene = null;
			lastClicked = null;
			Errors.Clear();
		}

		// The object's path; where siblings share its name, its place among them follows as "#n" (1-based).
		public static string Path(GameObject go)
		{
			Transform p = go.transform.parent;
			if (p == null) return go.name;
			int same = 0, index = 0;
			foreach (Transform t in p.children)
			{
				if (t.gameObject.name != go.name) continue;
				same++;
				if (t == go.transform) index = same;
			}
			return Path(p.gameObject) + "/" + go.name + (same > 1 ? "#" + index : "");
		}

		// Each active object's path (not under a disabled UIPanel), with the `text` or `spriteName` found on its enabled components,
		// and "(grey)" for a greyed widget.
		public static string ScreenText()
		{
			StringBuilder b = new StringBuilder();
			foreach (GameObject go in Engine.AllObjects())
				if (go.transform.parent == null) Describe(go, b);
			return b.ToString();
		}

		static void Describe(GameObject go, StringBuilder b)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components)
				if (c is Behaviour && !((Behaviour)c).enabled && c.GetType().Name == "UIPanel") return; // NGUI draws nothing of a disabled panel
			b.Append(Path(go));
			foreach (Component c in go.components)
			{
				if (c is Behaviour && !((Behaviour)c).enabled) continue;
				string text = Member(c, "text");
				if (text != null) b.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
				string sprite = Member(c, "spriteName");
				if (sprite != null) b.Append(" [").Append(sprite).Append(']');
				FieldInfo tint = c.GetType().GetField("color", BindingFlags.Instance | BindingFlags.Public);
				if (tint != null && tint.FieldType == typeof(Color) && IsGrey((Color)tint.GetValue(c))) b.Append(" (grey)");
			}
			b.Append('\n');
			foreach (Transform t in go.transform.children.ToArray()) Describe(t.gameObject, b);
		}

		static bool IsGrey(Color c) { return c.r == c.g && c.g == c.b && c.r < 1f; }

		static string Member(Component c, string name)
		{
			FieldInfo f = c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public);
			if (f != null) return f.GetValue(c) as string;
			PropertyInfo p = c.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
			if (p != null && p.CanRead && p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0) return p.GetValue(c) as string;
			return null;
		}

		// The object a click means: a path match (the whole path or its end) first, then a name match; active objects before inactive ones.
		public static GameObject FindTarget(string nameOrPath)
		{
			GameObject[] all = Engine.AllObjects();
			foreach (bool byPath in new bool[] { true, false })
				foreach (bool active in new bool[] { true, false })
					foreach (GameObject go in all)
						if (go.activeInHierarchy == active && (byPath ? ("/" + Path(go)).EndsWith("/" + nameOrPath) : go.name == nameOrPath)) return go;
			return null;
		}

		// The shown object a click or a hold means; when there is none, the run says so.
		static GameObject Shown(string nameOrPath)
		{
			GameObject go = FindTarget(nameOrPath);
			if (go != null && go.activeInHierarchy) return go;
			Log("no object \"" + nameOrPath + "\" shown");
			return null;
		}

		static GameObject lastClicked;
		static float lastClickTime = -1f;

		// Sends OnPress(true), OnPress(false) and OnClick to a shown object, as NGUI's camera does (and OnDoubleClick when the same
		// object was clicked less than 0.25 s before), then runs one frame.
		public static bool Click(string nameOrPath)
		{
			GameObject go = Shown(nameOrPath);
			if (go == null) return false;
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			if (go == lastClicked && Time.time < lastClickTime + 0.25f) go.SendMessage("OnDoubleClick", SendMessageOptions.DontRequireReceiver);
			lastClicked = go;
			lastClickTime = Time.time;
			Frame();
			return true;
		}

		// A press held for 0.7 s (longer than a click) and then let go: OnPress(true), frames, OnPress(false) and OnClick.
		public static bool Hold(string nameOrPath)
		{
			GameObject go = Shown(nameOrPath);
			if (go == null) return false;
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			Wait(0.7f);
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			Frame();
			return true;
		}

		// The command loop: loads the first scene and runs its first second, then reads `screen`, `click <name or path>`, `hold <name or path>`, `wait <seconds>`, `quit`.
		public static void Run(TextReader input, TextWriter output, string firstScene)
		{
			Output = output;
			LoadScene(firstScene);
			Wait(1f);
			string line;
			while ((line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line == "") continue;
				int space = line.IndexOf(' ');
				string command = space < 0 ? line : line.Substring(0, space);
				string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
				float seconds;
				if (command == "quit") break;
				else if (command == "screen") output.Write(ScreenText());
				else if (command == "click" && arg != "") Click(arg);
				else if (command == "hold" && arg != "") Hold(arg);
				else if (command == "wait" && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) Wait(seconds);
				else output.WriteLine("commands: screen | click <name or path> | hold <name or path> | wait <seconds> | quit");
				output.Flush();
			}
			output.Flush();
		}
	}
}
