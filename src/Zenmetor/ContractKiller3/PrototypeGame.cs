using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The mission about to be played or being played, and its start: the screen that starts a
	/// mission sets Mission and calls Start, which starts it on the server and loads the level; the
	/// result flow clears Mission. It also times the level loading.
	/// </summary>
	public static class PrototypeGame
	{
		private static float _levelLoadStartTime = -1f;

		public static MissionDescriptor Mission { get; set; }

		public static void Start()
		{
			if (Mission == null)
			{
				Debug.LogError("PrototypeGame.Start: no mission to start");
				return;
			}

			// The duels are started by their own screens before they load; the missions that
			// GameplayController.FinishLevel hands to Env.play.FinishMission start here.
			if (Mission.IsEndless)
			{
				Env.play.endless.StartMission(Mission.Ref.id, Mission.ticket);
			}
			else if (!Mission.IsClanWarDuel && !Mission.IsChallenge && (!Mission.IsPVP || Mission.IsWalledGarden))
			{
				Env.play.StartMission(Mission.Ref.id);
			}

			LevelLoader.Load();
		}

		public static void RecordLevelLoadStart()
		{
			_levelLoadStartTime = Time.realtimeSinceStartup;
		}

		public static void RecordLevelLoadFinish()
		{
			if (_levelLoadStartTime < 0f)
			{
				return;
			}

			float seconds = Time.realtimeSinceStartup - _levelLoadStartTime;
			_levelLoadStartTime = -1f;
			Debug.Log(string.Format("PrototypeGame: level loaded in {0:0.00} s", seconds));
		}
	}
}
