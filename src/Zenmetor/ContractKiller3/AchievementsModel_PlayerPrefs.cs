/*
 * Keeps per-type achievement progress in memory and persists it as JSON in PlayerPrefs under a
 * single key. Data loads on first use; if nothing is saved or decoding fails, an empty set is
 * created and saved at once. Store and Reset write the whole set back after each change.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Zenmetor;
using Zenmetor.ContractKiller3;
using Zenmetor.Crittercism;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3
{
	[Serializable]
	public class AchievementsData
	{
		[SerializeField]
		private List<AchievementProgress> _achievements = new List<AchievementProgress>();

		public AchievementsData()
		{
		}

		public AchievementProgress GetProgress(AchievementType achievementType)
		{
			// Returns the first entry of this type, or null. GetOrCreateProgress adds an entry
			// only when none exists, which keeps one entry per type.
			return _achievements.Find(p => p.Type() == achievementType);
		}

		public AchievementProgress GetOrCreateProgress(AchievementType achievementType)
		{
			AchievementProgress progress = GetProgress(achievementType);
			if (progress == null)
			{
				progress = AchievementProgress.Create(achievementType);
				_achievements.Add(progress);
			}

			return progress;
		}

		public void ResetAll()
		{
			_achievements.Clear();
		}
	}

	public class AchievementsModel_PlayerPrefs : IAchievementsModel
	{
		const string KEY = "AchievementsModel_PlayerPrefs";
		
		AchievementsData _data;

		public AchievementsModel_PlayerPrefs()
		{
			_data = null;
		}

		#region IAchievementsModel implementation

		public void Store(AchievementType type, string data)
		{
			var achievementsData = GetAchievementsData();
			var achievement = achievementsData.GetOrCreateProgress(type);
			achievement.Update(data);

			// Saves after every Store, so progress survives without any later explicit save.
			SaveAchievementsData();
		}

		public AchievementProgress GetProgress(AchievementType type)
		{
			return GetAchievementsData().GetProgress(type);
		}

		public void Reset()
		{
			// Replaces the data with an empty set and writes it over the stored JSON.
			_data = new AchievementsData();
			SaveAchievementsData();
		}

		#endregion

		private AchievementsData GetAchievementsData()
		{
			if (_data == null)
			{
				_data = LoadDataFromPlayerPrefs(KEY);
				if (_data == null)
				{
					_data = new AchievementsData();
					SaveAchievementsData();
				}
			}

			return _data;
		}

		private void SaveAchievementsData()
		{
			SaveDataToPlayerPrefs(_data, KEY);
		}

		private static AchievementsData LoadDataFromPlayerPrefs(string key)
		{
			AchievementsData data = null;

			try
			{
				if (PlayerPrefs.HasKey(key))
				{
					string json = PlayerPrefs.GetString(key);
					// Decode failures are logged to Crittercism and return null, which
					// GetAchievementsData treats the same as a missing key.
					data = JSONCodec.Decode<AchievementsData>(json, "Zenmetor.ContractKiller3.");
				}
			}
			catch (Exception e)
			{
				Zenmetor.Crittercism.Crittercism.LogHandledException(e);
			}

			return data;
		}

		private void SaveDataToPlayerPrefs(AchievementsData data, string key)
		{
			try
			{
				// If encoding fails, the error is logged and the previously stored JSON stays in
				// place.
				string json = JSONCodec.Encode(data, true);

				PlayerPrefs.SetString(key, json);
			}
			catch (Exception e)
			{
				Zenmetor.Crittercism.Crittercism.LogHandledException(e);
			}
		}
	}
}
