/*
 * Records achievement progress as a set of distinct strings joined by ", " in _strings, and caches
 * the split list until the next change. Progress for a parameter is 100 when that string has been
 * recorded and 0 otherwise.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3
{
	[Serializable]
	public class AchievementProgress_String : AchievementProgress
	{
		private class Logger : LoggerSingleton<Logger>
		{
			#region ILogger implementation
			
			public Logger()
			{
				SetLoggerName("Achievements.AchievementProgress_String");
			}
			
			#endregion
		}

		public string _strings;

		private const string SEPARATOR = ", ";
		private List<string> _cachedElements = null;
		private bool _cacheValid = false;

		#region AchievementProgress implementation
		public AchievementProgress_String()
		{
			
		}
		
		/// <summary>
		/// Only unseen values are appended, so "a", "b", "a" leaves "a, b". Every change
		/// invalidates the cache.
		/// </summary>
		public override void Update(string data)
		{
			if (_strings == null)
			{
				_strings = data;
				_cacheValid = false;
				return;
			}
		
			if (!ElementExist(data))
			{
				_strings += SEPARATOR + data;
				_cacheValid = false;
			}
		}
		
		public override float GetPercentage(string achievementParameter)
		{
			return ElementExist(achievementParameter) ? 1 * 100 : 0;
		}
		#endregion AchievementProgress implementation

		bool ElementExist(string element)
		{
			return GetElements().Contains(element);
		}

		private List<string> GetElements()
		{
			if (!_cacheValid)
			{
				// A value that itself contains ", " comes back as several elements, so it never
				// matches as a whole.
				var dirtyElements = _strings.Split(new []{SEPARATOR}, StringSplitOptions.None);
				_cachedElements = new List<string>(dirtyElements);
				_cacheValid = true;
			}
			
			return _cachedElements;
		}
	}
}
