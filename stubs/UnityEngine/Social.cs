// Part of the engine stand-in (UnityEngine): the platform's social service (Game Center / Play Games). Nobody is signed in;
// every request is answered with failure.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static LocalUser _localUser = new LocalUser();

		public static ILocalUser localUser
		{
			get { return _localUser; }
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null) callback(false);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (callback != null) callback(false);
		}

		public static void ShowAchievementsUI()
		{
		}

		public static void ShowLeaderboardUI()
		{
		}

		internal static void ResetState()
		{
			_localUser = new LocalUser();
		}

		sealed class LocalUser : ILocalUser
		{
			public bool authenticated { get { return false; } }
			public bool underage { get { return false; } }
			public string userName { get { return string.Empty; } }
			public string id { get { return "0"; } }

			public void Authenticate(Action<bool> callback)
			{
				if (callback != null) callback(false);
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		bool underage { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
		public static void ShowDefaultAchievementCompletionBanner(bool value)
		{
		}

		public static void ResetAllAchievements(Action<bool> callback)
		{
			if (callback != null) callback(false);
		}
	}
}
