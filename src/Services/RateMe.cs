/*
 * Decides whether to show the dialog that asks the player to rate the game.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;
using Object = UnityEngine.Object;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// Просят оценить игру
	/// </summary>
	public class RateMe : Service
	{
		public RateMe()
		{
		}
		
		/// <summary>
		/// Показать диалог, если нужно
		/// </summary>
		public void TryToShow()
		{
			// The dialog appears only when the player has not rated or declined, the last mission
			// was completed, the dialog has not already been shown, and the last played mission is
			// marked as a rate-me trigger. Setting RateMeShowed afterwards blocks further shows.
			if (Env.play.rules.gameState.RatedOrDenied)
			{
				return;
			}

			if (!Env.staticData.LastMissionCompleted)
			{
				return;
			}

			if (Env.staticData.RateMeShowed)
			{
				return;
			}

			var mission = Env.play.reference.Get<MissionRef>(Env.play.rules.gameState.LastPlayedMissionID);

			if (!mission.rate_me_trigger)
			{
				return;
			}

			RateMeDialog.Create();

			Env.staticData.RateMeShowed = true;
		}
	}
}
