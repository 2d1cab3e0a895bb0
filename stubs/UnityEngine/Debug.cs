// Engine stand-in: log to standard output, raising Application.logMessageReceived
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild { get; set; } = true;

		static void Write(LogType type, object message, string stack = "")
		{
			string text = message == null ? "Null" : message.ToString();
			string prefix = type == LogType.Log ? "" : "[" + type + "] ";
			Console.Out.WriteLine(prefix + text + (type == LogType.Exception && stack != "" ? "\n" + stack : ""));
			Application.RaiseLog(text, stack, type);
		}

		public static void Log(object message) { Write(LogType.Log, message); }
		/// <summary>
		/// The context object is ignored here, whereas Unity uses it to link the message to that
		/// object in the Console.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
	}
}
