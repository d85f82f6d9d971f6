// Stand-in for Unity's player loop (Unity engine internals, not API): object registry, life-cycle messages found by reflection,
// the frame (Start, Update, Invoke, coroutines, LateUpdate, end of frame, WWW wait, Destroy, scene load) and simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		static List<GameObject> objects = new List<GameObject>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Invocation> invokes = new List<Invocation>();
		static List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		static Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		internal static List<WWW> requests = new List<WWW>();
		internal static string sceneToLoad;
		internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();

		class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public double time;
		}

		internal static void Reset()
		{
			// objects that a destroyed script's OnDisable or OnDestroy makes (a model's Instance asked again) go too
			for (int pass = 0; pass < 5 && objects.Count > 0; pass++)
				foreach (GameObject go in objects.ToArray())
					if (go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			toDestroy.Clear();
			WaitForRequests();
			requests.Clear();
			sceneToLoad = null;
		}

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static GameObject[] AllObjects() { return objects.ToArray(); }

		// ---- messages by reflection (private too, most derived first) ----

		internal static MethodInfo FindMethod(Type type, string name, bool withArg)
		{
			(Type, string, bool) key = (type, name, withArg);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == 0 || (withArg && n == 1)) { found = m; if (n == 1 || !withArg) break; }
				}
			methods[key] = found;
			return found;
		}

		// Calls a message; returns what it returned. Exceptions are logged, as Unity does.
		internal static object Invoke(Component target, string name, object arg, bool withArg)
		{
			MethodInfo m = FindMethod(target.GetType(), name, withArg);
			if (m == null) return null;
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 1 ? new object[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static bool CallMessage(Component target, string name, object arg, bool withArg)
		{
			if (FindMethod(target.GetType(), name, withArg) == null) return false;
			object r = Invoke(target, name, arg, withArg);
			// Any message that returns an IEnumerator runs as a coroutine here, Awake and Update
			// included. Unity does this only for messages such as Start, and rejects Awake or
			// Update written as a coroutine.
			if (r is IEnumerator && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine((IEnumerator)r);
			return true;
		}

		static void Message(Component c, string name) { CallMessage(c, name, null, false); }

		// ---- activation ----

		internal static void Activate(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null) return;
			if (!b.awoken)
			{
				b.awoken = true;
				Message(b, "Awake");
			}
			if (b.isEnabled && !b.destroyed && b.go.activeInHierarchy) Enable(b);
		}

		internal static void Enable(Behaviour b)
		{
			if (b.enableCalled) return;
			b.enableCalled = true;
			Message(b, "OnEnable");
		}

		internal static void Disable(Behaviour b)
		{
			if (!b.enableCalled) return;
			b.enableCalled = false;
			Message(b, "OnDisable");
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (now == was) return;
			if (now) ActivateTree(go);
			else DeactivateTree(go, true);
		}

		static void ActivateTree(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) Activate(c);
			foreach (Transform t in go.transform.children.ToArray()) ActivateTree(t.gameObject);
		}

		static void DeactivateTree(GameObject go, bool top)
		{
			if (!top && !go.selfActive) return;
			foreach (Transform t in go.transform.children.ToArray()) DeactivateTree(t.gameObject, false);
			foreach (Component c in go.components.ToArray())
				if (c is Behaviour) Disable((Behaviour)c);
			coroutines.RemoveAll(co => co.owner.go == go);
		}

		// ---- destroy ----

		internal static void DestroyLater(Object obj, float t)
		{
			toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.activeInHierarchy) DeactivateTree(go, true);
				DestroyTree(go);
				if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
				return;
			}
			Component c = obj as Component;
			if (c is Transform)
			{
				DestroyNow(c.go);
				return;
			}
			if (c != null)
			{
				if (c is Behaviour) Disable((Behaviour)c);
				DestroyComponent(c);
				c.go.components.Remove(c);
				return;
			}
			obj.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform t in go.transform.children.ToArray()) DestroyTree(t.gameObject);
			foreach (Component c in go.components.ToArray()) DestroyComponent(c);
			go.destroyed = true;
			objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c is Behaviour && ((Behaviour)c).awoken) Message(c, "OnDestroy");
			c.destroyed = true;
			coroutines.RemoveAll(co => co.owner == c);
			invokes.RemoveAll(i => i.target == c);
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.stack.Push(routine);
			co.Step();
			if (!co.done) coroutines.Add(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (co.owner == owner && match(co))
				{
					co.done = true;
					coroutines.Remove(co);
				}
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float time)
		{
			Invocation i = new Invocation();
			i.target = target;
			i.method = method;
			i.time = Time.timeD + time;
			invokes.Add(i);
		}

		// ---- the frame ----

		static List<MonoBehaviour> Running()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is MonoBehaviour && ((MonoBehaviour)c).isEnabled && ((MonoBehaviour)c).awoken) list.Add((MonoBehaviour)c);
			return list;
		}

		static bool Live(MonoBehaviour b) { return !b.destroyed && b.isEnabled && b.go.activeInHierarchy; }

		internal static void Frame()
		{
			Time.Advance();
			List<MonoBehaviour> running = Running();
			foreach (MonoBehaviour b in running)
				if (!b.started && Live(b))
				{
					b.started = true;
					Message(b, "Start");
				}
			foreach (MonoBehaviour b in running)
				if (b.started && Live(b)) Message(b, "Update");

			foreach (Invocation i in invokes.ToArray())
			{
				if (i.time > Time.timeD + 1e-6 || !invokes.Contains(i)) continue;
				invokes.Remove(i);
				if (!i.target.destroyed) Invoke(i.target, i.method, null, false);
			}

			StepCoroutines(false);
			foreach (MonoBehaviour b in Running())
				if (b.started && Live(b)) Message(b, "LateUpdate");
			StepCoroutines(true);

			// Each request in the list gets Finish here and the list is emptied, so no request
			// carries into the next frame; in Unity a WWW download runs in the background for as
			// many frames as it needs.
			WaitForRequests();

			foreach (KeyValuePair<Object, float> d in toDestroy.ToArray())
				if (d.Value <= Time.time + 1e-5f)
				{
					toDestroy.Remove(d);
					DestroyNow(d.Key);
				}

			if (sceneToLoad != null)
			{
				string scene = sceneToLoad;
				sceneToLoad = null;
				foreach (GameObject go in objects.ToArray())
					if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
				Application.loadedLevelName = scene;
				try
				{
					// A name with no registered setup throws KeyNotFoundException, which is logged
					// like any other failure, after the old root objects are already destroyed;
					// Unity refuses to load a level that is not in the build and keeps the current
					// scene.
					scenes[scene]();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.owner.destroyed || (!endOfFrame && co.lastStepFrame == Time.frameCount)) continue;
				if (!co.Ready(endOfFrame)) continue;
				co.Step();
				if (co.done) coroutines.Remove(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		internal static void WaitForRequests()
		{
			foreach (WWW w in requests.ToArray()) w.Finish();
			requests.Clear();
		}
	}
}
