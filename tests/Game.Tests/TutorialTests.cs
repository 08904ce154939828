using System;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.GameplayUtils;
using Step = Zenmetor.ContractKiller3.Game.Server.TutorialData.Step;

namespace Game.Tests
{
	public class TutorialTests
	{
		public const string TutorialHUDPath = "Test/TutorialHUD";

		/// <summary>
		/// The menu scene's tutorial HUD: its message, elements, touch input and focus (the hands are their
		/// animations' art, which isn't here). The steps find it in the scene; the arrow makes itself.
		/// </summary>
		public const string TutorialHUD =
			"{'name':'TutorialHUD','components':[{'$type':'Zenmetor.ContractKiller3.TutorialHUD','Message':'#Message','Elements':'#Elements'," +
			"'TouchInput':'#TouchInput','Focus':'#Focus'}],'children':[" +
			"{'name':'Message','components':[{'$type':'Zenmetor.ContractKiller3.GUIMessage','Label':'#Message/Label'}]," +
			"'children':[{'name':'Label','components':[{'$type':'UILabel'},{'$type':'LabelLocalization'}]}]}," +
			"{'name':'Elements','components':[{'$type':'Zenmetor.ContractKiller3.TutorialElements'}]}," +
			"{'name':'TouchInput','components':[{'$type':'Zenmetor.ContractKiller3.TutorialTouchInput'}]}," +
			"{'name':'Focus','components':[{'$type':'Zenmetor.ContractKiller3.TutorialFocus'}]}]}";

		#region Main tutorial

		[Fact]
		public void ANewGameStartsTheTutorialAtItsFirstStepWithTheStoreAndPvPLocked()
		{
			try
			{
				TestGame.Boot();

				Assert.True(TutorialProps.InProgress);
				Assert.Equal(typeof(TutorialStep_Start), Env.tutorial.CurrentStepType);
				Assert.Equal(Step.Start, Env.play.rules.gameState.TutorialData.GetCurrentStep());
				Assert.True(TutorialProps.StoreLocked);
				Assert.True(TutorialProps.HideWeaponUpgrade);
				Assert.True(TutorialProps.PvPLocked);
				Assert.True(TutorialProps.BankDisabled);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void AStateSavedAtALaterChapterContinuesFromItWithTheLocksItHasPassedOpen()
		{
			try
			{
				TestGame.Boot();
				TutorialData saved = Env.play.rules.gameState.TutorialData;

				ContinueFrom(Step.After_Mission_003);
				Assert.Equal(typeof(TutorialStep_After_Mission_003), Env.tutorial.CurrentStepType);
				Assert.Equal(Step.After_Mission_003, saved.GetCurrentStep());
				Assert.False(TutorialProps.StoreLocked);
				Assert.False(TutorialProps.HideWeaponUpgrade);
				Assert.True(TutorialProps.DoNotShowBuyButtons);
				Assert.True(TutorialProps.BaseUpgradeLockedOnScreen);
				Assert.True(TutorialProps.PvPLocked);

				// The chapters count in play order, not in the order of the saved step's enum (Base comes after PVP there).
				ContinueFrom(Step.Base);
				Assert.Equal(typeof(TutorialStep_Base_Map), Env.tutorial.CurrentStepType);
				Assert.False(TutorialProps.BaseUpgradeLockedOnScreen);
				Assert.True(TutorialProps.PvPLocked);

				ContinueFrom(Step.PVP);
				Assert.False(TutorialProps.PvPLocked);
				Assert.True(TutorialProps.PVPIsFree);
				Assert.True(TutorialProps.SocialLocked);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void TheTutorialSavesTheStepAfterASeekOnlyOneAndEndsAfterCompleted()
		{
			try
			{
				TestGame.Boot();
				TutorialData saved = Env.play.rules.gameState.TutorialData;

				// The cheat step passes at once; the step after it is saved.
				ContinueFrom(Step.Cheat_All);
				TestGame.RunUntil(() => Env.tutorial.CurrentStepType != typeof(TutorialStep_Cheat_All), 10);
				Assert.Equal(typeof(TutorialStep_Complete), Env.tutorial.CurrentStepType);
				Assert.Equal(Step.Complete, saved.GetCurrentStep());

				ContinueFrom(Step.Completed);
				TestGame.RunUntil(() => Env.tutorial == null, 10);
				Assert.False(TutorialProps.AnyTutorialInProgress);
				Assert.False(TutorialProps.StoreLocked);
				Assert.False(TutorialProps.PvPLocked);
				Assert.False(saved.InProgress());
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void AGameStartedWithoutTheTutorialAfterOneWithItHasNoneInProgress()
		{
			try
			{
				TestGame.Boot();
				Assert.True(TutorialProps.InProgress);
				TestGame.Quit();

				TestPrefabs.BootWithoutTutorial(null);
				Assert.False(TutorialProps.AnyTutorialInProgress);
				Assert.False(TutorialProps.StoreLocked);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void EverySavedChapterHasItsStepAndNextPassesOverSeekOnlyAndNextChapterOverInterimSteps()
		{
			try
			{
				// Some steps read their mission from the reference when the list is made.
				TestGame.Boot();
				TutorialStepsList list = new TutorialStepsList();
				foreach (Step chapter in Enum.GetValues(typeof(Step)))
				{
					if (chapter != Step.Invalid && chapter != Step.Interim)
						Assert.Equal(chapter, list.Seek(chapter).Type);
				}
				Assert.Null(list.Seek(Step.Invalid));
				Assert.Null(list.Next());

				list.Seek(Step.WaitForSomeMissions);
				Assert.IsType<TutorialStep_Collect_Map>(list.Next());

				list.Seek(Step.Mission_001);
				Assert.Equal(Step.Interim, list.Next().Type);
				Assert.IsType<TutorialStep_After_Mission_001>(list.NextChapter());

				// The PvP chapter's last step is followed by the seek-only cheat.
				list.Seek(Step.PVP);
				Assert.IsType<TutorialStep_Complete>(list.NextChapter());
				Assert.IsType<TutorialStep_Completed>(list.Next());
				Assert.Null(list.Next());
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void AStepWaitingForItsMissionLetsTheTutorialGoOnOnlyWhenThatMissionStarts()
		{
			try
			{
				TestGame.Boot();
				ContinueFrom(Step.Wait_For_Mission_005);

				// The briefing's Fight says which mission starts: the reference names the step's own.
				GameMessenger.Get<MessageMissionStarted>().Send("Mission_1");
				EngineHost.RunFrame();
				Assert.Equal(typeof(TutorialStep_Wait_For_Mission_005), Env.tutorial.CurrentStepType);

				GameMessenger.Get<MessageMissionStarted>().Send("Mission_5");
				TestGame.RunUntil(() => Env.tutorial.CurrentStepType != typeof(TutorialStep_Wait_For_Mission_005), 10);
				Assert.Equal(typeof(TutorialStep_Mission_005), Env.tutorial.CurrentStepType);
				Assert.Equal(Step.Mission_005, Env.play.rules.gameState.TutorialData.GetCurrentStep());
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		/// <summary>
		/// As after a cheat replaced the game state: the state says chapter, the tutorial goes on from it.
		/// </summary>
		static void ContinueFrom(Step chapter)
		{
			Env.play.rules.gameState.TutorialData.SetCurrentStep(chapter);
			Env.tutorial.Restart();
			EngineHost.RunFrame();
		}

		#endregion

		#region Contextual tutorial

		[Fact]
		public void TheMedkitHintGivesOneFreeMedkitAndTakesItBackUnusedAtFinishMission()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				var inventory = Env.play.rules.gameState.Inventory;
				long medkits = inventory.GetCountableItemCount("medkit");

				Env.contextualTutorial.StartMission();
				LowOnHealth();
				Assert.Equal(medkits + 1, inventory.GetCountableItemCount("medkit"));
				Assert.IsType<ContextualTutorialStep_Medkit>(Env.contextualTutorial.GetActiveTutorial());

				Env.contextualTutorial.FinishMission();
				Assert.Equal(medkits, inventory.GetCountableItemCount("medkit"));
				Assert.Null(Env.contextualTutorial.GetActiveTutorial());
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void AMedkitHintUsedIsDoneForGoodAndKeepsNothingBack()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				var inventory = Env.play.rules.gameState.Inventory;
				long medkits = inventory.GetCountableItemCount("medkit");

				Env.contextualTutorial.StartMission();
				PlayerUnit player = LowOnHealth();
				GameplayController.ConsumeItem("medkit");
				Assert.Null(Env.contextualTutorial.GetActiveTutorial());
				Env.contextualTutorial.FinishMission();
				Assert.Equal(medkits, inventory.GetCountableItemCount("medkit"));

				// The next mission doesn't show it again, even at low health.
				Env.contextualTutorial.StartMission();
				GameMessenger.Get<MessageUnitHealthChanged>().Send(player);
				Assert.Null(Env.contextualTutorial.GetActiveTutorial());
				Assert.Equal(medkits, inventory.GetCountableItemCount("medkit"));
			}
			finally
			{
				TestGame.Quit();
			}
		}

		/// <summary>
		/// The player's unit at a fifth of its health, as the effects controller reports it.
		/// </summary>
		static PlayerUnit LowOnHealth()
		{
			GameObject go = new GameObject("Player");
			var destructible = go.AddComponent<Zenmetor.Destructible.Destructible>();
			PlayerUnit player = go.AddComponent<PlayerUnit>();
			destructible.ReceiveUnavoidableDamage(destructible.maxHP * 0.8f);
			GameMessenger.Get<MessageUnitHealthChanged>().Send(player);
			return player;
		}

		#endregion
	}
}
