// Stand-in for the maker's Android Apteligent crash-reporting plugin, Zenmetor.Plugins.Apteligent. There is no crash
// service here: the factory gives a reporter that sends nothing; the logging wrapper writes each call to the engine's
// log and hands it on. Only the calls that the game makes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.Plugins.Apteligent
{
	public interface IApteligent
	{
		void SetValue(string value, string key);

		void LogHandledException(Exception e);

		void SetUsername(string username);
	}

	public class ApteligentFactory
	{
		/// <summary>The plugin's settings (app id and so on) are ignored: nothing is reported.</summary>
		public IApteligent CreateApteligent(GameObject host, IDictionary<string, object> settings)
		{
			return new SilentApteligent();
		}

		class SilentApteligent : IApteligent
		{
			public void SetValue(string value, string key)
			{
			}

			public void LogHandledException(Exception e)
			{
			}

			public void SetUsername(string username)
			{
			}
		}
	}

	public class LoggingApteligentWrapper : IApteligent
	{
		readonly IApteligent _inner;

		public LoggingApteligentWrapper(IApteligent inner)
		{
			_inner = inner;
		}

		public void SetValue(string value, string key)
		{
			Debug.Log("Apteligent: SetValue " + key + " = " + value);
			_inner.SetValue(value, key);
		}

		public void LogHandledException(Exception e)
		{
			Debug.LogWarning("Apteligent: handled exception: " + e);
			_inner.LogHandledException(e);
		}

		public void SetUsername(string username)
		{
			Debug.Log("Apteligent: SetUsername " + username);
			_inner.SetUsername(username);
		}
	}
}
