using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace zenmetor.Gluon
{
	/// <summary>
	/// The transport under Gluon: the connection to the service's edge server, the heartbeat that brings the
	/// server's time, the client's log and the types registered for the game server's custom messages.
	/// This build has no game server (the game plays offline, EnvFlags.UsesOfflineProxy): it knows no address,
	/// sends nothing and never connects. A connect reports failure, and every request completes unsent.
	/// </summary>
	public class GluonClient
	{
		/// <summary>
		/// The client's id as a system of the log (the log handler's systemId).
		/// </summary>
		private const int LOG_SYSTEM_ID = 0;

		private const string NOT_CONNECTED = "Not connected to Gluon";

		private static GluonClient _instance;

		public static GluonClient Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new GluonClient();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Called with the result of Connect.
		/// </summary>
		public Action<bool> OnConnected;

		/// <summary>
		/// Called with the server's UTC time on every heartbeat of the connection.
		/// </summary>
		public Action<DateTime> OnUtcHeartbeat;

		/// <summary>
		/// Set once the log-in has gone through its reconnect on the red/black route (or needs none).
		/// </summary>
		public bool redBlackLoginComplete;

		private Gluon.LogMessageHandler _onLogMessage;
		private Gluon.ExceptionHandler _onException;
		private readonly Dictionary<string, Type> _cgsTypes = new Dictionary<string, Type>();

		/// <summary>
		/// Gluon.InitGluon hands the game's handlers over here.
		/// </summary>
		public void SetHandlers(Gluon.LogMessageHandler onLogMessage, Gluon.ExceptionHandler onException)
		{
			_onLogMessage = onLogMessage;
			_onException = onException;
		}

		public void LogMessage(string messageText, LogLevel logLevel)
		{
			if (_onLogMessage != null)
			{
				_onLogMessage(messageText, logLevel, LOG_SYSTEM_ID);
			}
		}

		/// <summary>
		/// Logs a caught exception as an error and hands it, with its stack, to the game's exception handler.
		/// </summary>
		public void ExceptionDetailsToErrorLog(Exception exception, string stackTrace)
		{
			LogMessage("[GluonClient] " + exception.GetType().Name + ": " + exception.Message + "\n" + stackTrace, LogLevel.LOG_LEVEL_ERROR);
			if (_onException != null)
			{
				StackFrame[] frames = new StackTrace(exception, true).GetFrames();
				_onException(exception, frames == null ? new List<StackFrame>() : new List<StackFrame>(frames));
			}
		}

		/// <summary>
		/// Opens the connection and reports the result to OnConnected: a failure here, as no server address is known.
		/// </summary>
		public void Connect()
		{
			LogMessage("[GluonClient] No game server in this build, the connection fails", LogLevel.LOG_LEVEL_WARN);
			if (OnConnected != null)
			{
				OnConnected(false);
			}
		}

		/// <summary>
		/// Closes the connection; there is never one open in this build, so nothing happens.
		/// </summary>
		public void Disconnect()
		{
		}

		public bool IsConnected()
		{
			return false;
		}

		/// <summary>
		/// Registers a type of the game's data, by name, for decoding the game server's custom messages.
		/// </summary>
		public void MapTypeToAssembly(Type type)
		{
			_cgsTypes[type.FullName] = type;
		}

		/// <summary>
		/// Sends a request; without a connection it can't go out, so it completes unsent at once and onComplete
		/// gets it back failed.
		/// </summary>
		public void Send<T>(T message, Action<T> onComplete) where T : GluonMessage
		{
			LogMessage("[GluonClient] " + message.GetType().Name + " not sent: " + NOT_CONNECTED, LogLevel.LOG_LEVEL_WARN);
			message.CompleteUnsent(NOT_CONNECTED);
			if (onComplete != null)
			{
				onComplete(message);
			}
		}
	}
}
