// Part of the Prime31 plugin stand-ins: the hidden "prime[31]" object that delivers the plugin's answers on a later frame,
// as the native Android plugin's messages arrive through UnitySendMessage.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class P31Dispatcher : MonoBehaviour
	{
		static P31Dispatcher _instance;

		class Pending { public float time; public Action action; }
		List<Pending> _pending = new List<Pending>();

		// Runs the action on the first frame after this one.
		public static void Later(Action action)
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("prime[31]");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<P31Dispatcher>();
			}
			_instance._pending.Add(new Pending { time = Time.time, action = action });
		}

		void Update()
		{
			List<Pending> due = _pending.FindAll(p => p.time < Time.time);
			_pending.RemoveAll(p => p.time < Time.time);
			foreach (Pending p in due)
				p.action();
		}
	}
}
