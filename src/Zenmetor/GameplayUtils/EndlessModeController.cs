using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;

namespace Zenmetor.GameplayUtils
{
	/// <summary>
	/// Runs the score of an endless mission: every kill scores by the scoring of the current floor,
	/// with its bonuses for a headshot, a consumable (a thrown weapon) and the combo (kills that
	/// follow each other quickly); every checkpoint reached closes a floor (its score goes to the
	/// server and into the rules, with the floor's rewards), and the end of the mission sends the
	/// last floor's score with the result, then leaves for the menu.
	/// </summary>
	public class EndlessModeController : Message.ISubscriber, MessageUnitDied.ISubscriber, MessageCheckPointTriggered.ISubscriber
	{
		private long _lastHighScore;
		private int _floor;
		private long _floorScore;
		private int _combo;
		private float _lastKillTime = float.NegativeInfinity;

		public EndlessModeController()
		{
			// A mission started with a ticket begins after the ticket's floor.
			_floor = Env.play.rules.gameState.endlessModeFloorFromLastCheckpoint + 1;
			_floorScore = 0;

			GameMessenger.Get<MessageUnitDied>().Subscribe(this);
			GameMessenger.Get<MessageCheckPointTriggered>().Subscribe(this);
		}

		/// <summary>
		/// The best score before this mission.
		/// </summary>
		public void SetLastHighScore(long score)
		{
			_lastHighScore = score;
		}

		public void OnUnitDied(Unit unit, IWeapon weapon, Hitable hitable)
		{
			var head = unit != null ? unit.destructible as AIDestructible : null;
			bool isHeadshot = head != null && hitable != null && head.HeadHitable == hitable;
			_floorScore += Env.play.rules.GetEndlessModeRules().CalculateScoreForEndlessModeKill(_floor, UpdateCombo(), isHeadshot, weapon is ThrowableWeapon);
		}

		/// <summary>
		/// The combo of a kill now: a kill within the next level's time to increase of the last kill
		/// raises it a level; a pause longer than the current level's time to decrease ends it.
		/// </summary>
		private int UpdateCombo()
		{
			List<ComboRef> levels = Env.play.rules.GetEndlessModeRules().GetModeRef().combo;
			float now = UnityEngine.Time.time;
			float pause = now - _lastKillTime;
			_lastKillTime = now;

			if (_combo > 0 && pause > levels[_combo - 1].timeToDecrease)
				_combo = 0;
			if (_combo < levels.Count && pause <= levels[_combo].timeToIncrease)
				_combo++;
			return _combo;
		}

		public void OnCheckPointTriggered()
		{
			int floor = _floor;
			long score = _floorScore;
			_floor++;
			_floorScore = 0;

			var parameters = new CheckPointEndlessMissionCmdParams();
			parameters.additionalScore = (int)score;
			parameters.currentFloor = floor;

			var cmd = new Cmd_checkPointEndlessMission(parameters);
			cmd.OnResponse = response =>
			{
				if (response.status == CheckPointEndlessMissionCmdResponse.Status.OK)
				{
					Env.play.rules.GetEndlessModeRules().CheckPoint(score, floor, response.rewards ?? new List<string>(), response.serverTime, true, response.endlessModeRewardIndex);
				}
			};
			Env.cgs.Send(cmd);
		}

		/// <summary>
		/// Ends the mission: the last floor's score and the result go to the server; a valid score
		/// counts like a checkpoint (rewards, high score), and the game then goes back to the menu.
		/// </summary>
		public void FinishMission(MissionResult result)
		{
			int floor = _floor;
			long score = _floorScore;
			Env.staticData.LastMissionCompleted = result.win;

			var parameters = new FinishEndlessMissionCmdParams();
			parameters.additionalScore = (int)score;
			parameters.currentFloor = floor;
			parameters.result = result;

			DialogWait.ShowModal();
			var cmd = new Cmd_finishEndlessMission(parameters);
			cmd.OnResponse = response =>
			{
				DialogWait.HideModal();

				Env.flags.Reset(EnvFlags.GameplayRunning);
				PrototypeGame.Mission = null;
				EndlessModeRules rules = Env.play.rules.GetEndlessModeRules();
				if (response.status == FinishEndlessMissionCmdResponse.Status.OK)
				{
					rules.CheckPoint(score, floor, response.rewards ?? new List<string>(), response.serverTime, true, Env.play.rules.gameState.endlessModeCurrentRewardIndex);
				}
				rules.FinishMission();

				long highScore = Env.play.rules.gameState.endlessModeHiScore;
				if (highScore > _lastHighScore)
				{
					UnityEngine.Debug.Log("EndlessModeController: new best score " + highScore);
				}

				// As after every mission: the loading screen goes up, and the level ends a frame
				// later.
				LoadingScreen.ShowDefaultLoading();
				new ActionSequence(new ActionWait1Frame(), new ActionCall(() =>
				{
					GameMessenger.Get<MessageGame>().Send(MessageGame.Type.LevelFinished);
				})).Start();
			};
			Env.cgs.Send(cmd);
		}

		public void Destroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}
	}
}
