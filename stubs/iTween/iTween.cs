// Stand-in for iTween (outside library): MoveTo, MoveBy, ScaleTo and PunchScale driven by a Hashtable of arguments. Each call adds an
// iTween component that waits its "delay", changes the transform over "time" (Time.deltaTime) with its "easetype", then sends
// "oncomplete" (with "oncompleteparams") by SendMessage to "oncompletetarget" (default: the moved object) and removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutExpo, easeOutCirc, easeInOutCirc, easeInOutElastic }
	public enum LoopType { none, pingPong }

	string type;      // "move", "scale" or "punch"
	Hashtable args;
	bool running, done;
	bool reverse;
	float waited, runningTime, time = 1f, delay;
	bool isLocal;
	EaseType easeType = EaseType.easeOutExpo;
	LoopType loopType = LoopType.none;
	Vector3 from, to;

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "by"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, "punch", "scale"); }

	static void Launch(GameObject target, Hashtable args, string type, string method)
	{
		// As iTween's CleanArgs: keys lower-cased, numbers as floats.
		Hashtable clean = new Hashtable();
		foreach (DictionaryEntry e in args)
		{
			object v = e.Value;
			if (v is int || v is double || v is long) v = Convert.ToSingle(v);
			clean[e.Key.ToString().ToLower()] = v;
		}
		clean["method"] = method;
		iTween tween = target.AddComponent<iTween>();
		tween.type = type;
		tween.args = clean;
		if (clean.Contains("time")) tween.time = (float)clean["time"];
		if (clean.Contains("delay")) tween.delay = (float)clean["delay"];
		if (clean.Contains("islocal")) tween.isLocal = (bool)clean["islocal"];
		if (clean.Contains("easetype")) tween.easeType = (EaseType)clean["easetype"];
		if (clean.Contains("looptype")) tween.loopType = (LoopType)clean["looptype"];
	}

	void Update()
	{
		if (args == null || done) return;
		if (!running)
		{
			waited += Time.deltaTime;
			if (waited < delay) return;
			TweenStart();
		}
		runningTime += Time.deltaTime;
		float pct = time > 0f ? Mathf.Clamp01(runningTime / time) : 1f;
		Apply(reverse ? 1f - pct : pct);
		if (pct >= 1f) TweenComplete();
	}

	// The starting values are taken when the tween starts (after its delay); an older tween of the same kind on the object stops.
	void TweenStart()
	{
		running = true;
		foreach (iTween other in GetComponents<iTween>())
			if (other != this && other.running && !other.done && other.type == type)
			{
				other.done = true;
				Destroy(other);
			}
		string method = (string)args["method"];
		if (type == "move")
		{
			from = isLocal ? transform.localPosition : transform.position;
			if (method == "by") to = from + (Vector3)args["amount"];
			else to = Target(from, "position");
			if (args.Contains("speed")) time = Vector3.Distance(from, to) / (float)args["speed"];
		}
		else if (type == "scale")
		{
			from = transform.localScale;
			to = Target(from, "scale");
		}
		else
		{
			from = transform.localScale;
			to = (Vector3)args["amount"];
		}
	}

	Vector3 Target(Vector3 current, string key)
	{
		Vector3 v = args.Contains(key) ? (Vector3)args[key] : current;
		if (args.Contains("x")) v.x = (float)args["x"];
		if (args.Contains("y")) v.y = (float)args["y"];
		if (args.Contains("z")) v.z = (float)args["z"];
		return v;
	}

	void Apply(float pct)
	{
		if (type == "punch")
		{
			transform.localScale = from + new Vector3(Punch(to.x, pct), Punch(to.y, pct), Punch(to.z, pct));
			return;
		}
		// Dialled in to the exact end values, as iTween does.
		Vector3 v = pct >= 1f ? to : pct <= 0f ? from : Vector3.LerpUnclamped(from, to, Ease(easeType, pct));
		if (type == "scale") transform.localScale = v;
		else if (isLocal) transform.localPosition = v;
		else transform.position = v;
	}

	void TweenComplete()
	{
		if (loopType == LoopType.none)
		{
			running = false;
			done = true;
			Destroy(this);
		}
		else
		{
			runningTime = 0f;
			if (loopType == LoopType.pingPong) reverse = !reverse;
		}
		if (!args.Contains("oncomplete")) return;
		GameObject target = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
		target.SendMessage((string)args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
	}

	// iTween's easing curves, as factors from 0 to 1.
	static float Ease(EaseType ease, float t)
	{
		switch (ease)
		{
		case EaseType.easeOutExpo:
			return 1f - Mathf.Pow(2f, -10f * t);
		case EaseType.easeOutCirc:
			t -= 1f;
			return Mathf.Sqrt(1f - t * t);
		case EaseType.easeInOutCirc:
			t *= 2f;
			if (t < 1f) return -0.5f * (Mathf.Sqrt(1f - t * t) - 1f);
			t -= 2f;
			return 0.5f * (Mathf.Sqrt(1f - t * t) + 1f);
		case EaseType.easeInOutElastic:
			if (t == 0f) return 0f;
			t *= 2f;
			if (t == 2f) return 1f;
			float p = 0.3f, s = p / 4f;
			t -= 1f;
			if (t < 0f) return -0.5f * Mathf.Pow(2f, 10f * t) * Mathf.Sin((t - s) * (2f * Mathf.PI) / p);
			return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - s) * (2f * Mathf.PI) / p) * 0.5f + 1f;
		default:
			return t;
		}
	}

	// iTween's punch: a swing of the given amplitude that dies away, back to 0 at the end.
	static float Punch(float amplitude, float t)
	{
		if (t == 0f || t == 1f) return 0f;
		float period = 0.3f;
		return amplitude * Mathf.Pow(2f, -10f * t) * Mathf.Sin(t * (2f * Mathf.PI) / period);
	}
}
