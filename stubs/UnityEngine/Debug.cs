// Stand-in for UnityEngine.Debug (Unity engine): log lines go to standard error (EngineHost.DebugOutput), never to the host's output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static void Write(string kind, object message)
		{
			string line = kind + (message == null ? "Null" : message.ToString());
			if (kind != "") EngineHost.Errors.Add(line);
			EngineHost.DebugOutput.WriteLine(line);
		}
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { EngineHost.DebugOutput.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
	}

	public class UnityException : Exception
	{
		public UnityException() {}
		public UnityException(string message) : base(message) {}
	}
}
