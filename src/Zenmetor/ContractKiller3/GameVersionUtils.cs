/*
 * State helpers. The tutorial counts as in progress whenever its status can't be read because any
 * exception is thrown, and the clear step empties both completed-missions lists.
 */
using UnityEngine;
using System;

namespace Zenmetor.ContractKiller3
{
	public static class GameVersionUtils
	{
		public static bool TutorialIsInProgressOrInUnknownState(Game.Server.GameState gameState)
		{
			bool result = false;
			try
			{
				result = gameState.TutorialData.InProgress();
			}
			catch (Exception)
			{
				result = true;
			}
			return result;
		}

		public static void ClearCompletedMissions(Game.Server.GameState gameState)
		{
			gameState.PlayerData.CompletedMissions.Clear();
			gameState.PlayerData.CompletedMissions_02.Clear();
		}
	}
}
