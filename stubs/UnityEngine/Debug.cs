// Part of the engine stand-in (UnityEngine): the log, written to the console.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object _lock = new object();

		/// <summary>
		/// Always false in this stub; Unity gives true in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild
		{
			get { return false; }
		}

		public static void Log(object message)
		{
			Write(null, message);
		}

		/// <summary>
		/// The context object is ignored in this stub. Unity attaches it to the log entry so the
		/// editor can select it.
		/// </summary>
		public static void Log(object message, Object context)
		{
			Write(null, message);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Write(null, string.Format(format, args));
		}

		public static void LogWarning(object message)
		{
			Write("WARNING: ", message);
		}

		public static void LogWarning(object message, Object context)
		{
			Write("WARNING: ", message);
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			Write("WARNING: ", string.Format(format, args));
		}

		public static void LogError(object message)
		{
			Write("ERROR: ", message);
		}

		public static void LogError(object message, Object context)
		{
			Write("ERROR: ", message);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			Write("ERROR: ", string.Format(format, args));
		}

		public static void LogException(Exception exception)
		{
			EngineHost.ExceptionCount++;
			Write("EXCEPTION: ", exception);
		}

		public static void LogException(Exception exception, Object context)
		{
			LogException(exception);
		}

		/// <summary>
		/// Draws nothing in this stub, unlike Unity, which shows the line in the scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}

		public static void Break()
		{
		}

		static void Write(string prefix, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			lock (_lock)
			{
				Console.Out.WriteLine(prefix == null ? text : prefix + text);
			}
		}
	}

	public class UnityException : Exception
	{
		public UnityException()
		{
		}

		public UnityException(string message) : base(message)
		{
		}

		public UnityException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
