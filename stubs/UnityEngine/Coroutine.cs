// Stand-in for Unity's coroutine types (YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame): what a coroutine may yield.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction {}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction {}

	// A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what it waits for.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal float resumeTime = -1f;
		internal bool atEndOfFrame;
		internal WWW www;
		internal Coroutine waitFor;
		internal int lastStepFrame = -1;

		internal bool Ready(bool endOfFrame)
		{
			if (done) return false;
			if (atEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (www != null) return www.isDone;
			if (waitFor != null) return waitFor.done;
			return Time.time >= resumeTime;
		}

		// Runs the coroutine until its next yield.
		internal void Step()
		{
			lastStepFrame = Time.frameCount;
			atEndOfFrame = false;
			www = null;
			waitFor = null;
			resumeTime = -1f;
			while (stack.Count > 0)
			{
				IEnumerator e = stack.Peek();
				bool more;
				try
				{
					more = e.MoveNext();
				}
				catch (System.Exception ex)
				{
					Debug.LogException(ex);
					done = true;
					return;
				}
				if (!more)
				{
					stack.Pop();
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator)
				{
					stack.Push((IEnumerator)y);
					continue;
				}
				if (y is WaitForSeconds) resumeTime = Time.time + ((WaitForSeconds)y).seconds;
				else if (y is WaitForEndOfFrame) atEndOfFrame = true;
				else if (y is WWW) www = (WWW)y;
				else if (y is Coroutine) waitFor = (Coroutine)y;
				else resumeTime = Time.time;
				return;
			}
			done = true;
		}
	}
}
