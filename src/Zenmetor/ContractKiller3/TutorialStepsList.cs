/*
 * Holds the fixed, ordered sequence of tutorial step instances and a cursor over it. Seek rewinds
 * and scans from the start, leaving the cursor on the first step whose Type matches. Next and
 * NextChapter then move forward from there, so Seek must run before either of them. Next skips
 * steps marked ITutorialStepSeekOnly, which makes those reachable only through Seek, and
 * NextChapter also skips Interim steps. All steps are created along with the list, and both
 * lookups return null at the end.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;


namespace Zenmetor.ContractKiller3
{
	public class TutorialStepsList
	{
		/// <summary>
		/// Held as the interface, so the List enumerator is boxed and its position persists between
		/// calls.
		/// </summary>
		IEnumerator<TutorialStep> _enumerator;

		/// <summary>
		/// The order here defines progression; if several steps share a Type, Seek returns the
		/// first.
		/// </summary>
		List<TutorialStep> _steps = new List<TutorialStep>()
		{
			new TutorialStep_Start()
			
			,new TutorialStep_Mission_001()
			,new TutorialStep_ShowHands()
			,new TutorialStep_TapFireToZoom()
			,new TutorialStep_TapShootToKill()
			,new TutorialStep_TapCoverButton()
			,new TutorialStep_Mission_001_Finish()
			
			,new TutorialStep_After_Mission_001()
			,new TutorialStep_WaitForAssaultStore()
			,new TutorialStep_WaitForAssaultBuy()
			,new TutorialStep_BackFromStore()
			,new TutorialStep_After_Mission_001_WithAssault()
			,new TutorialStep_After_Mission_001_Finish()

			,new TutorialStep_Mission_002()	
			,new TutorialStep_ChangeCoverRight02()		
			,new TutorialStep_Mission02KillWave1()
			,new TutorialStep_ChangeCoverForward02()
			,new TutorialStep_Mission02KillWave2()
			,new TutorialStep_ChangeCoverForward03()
			,new TutorialStep_Mission02RoomChanged()	
			,new TutorialStep_Mission_002_Finish()
			
			,new TutorialStep_After_Mission_002()
			,new TutorialStep_After_Mission_002_Finish()

			,new TutorialStep_Mission_003()
			,new TutorialStep_Mission_003_Finish()
			
			,new TutorialStep_After_Mission_003()
			,new TutorialStep_WaitForWeaponUpgradeScreen()
			,new TutorialStep_TapWeaponStat()
			,new TutorialStep_WaitForUpgradeBuy()
			,new TutorialStep_BackFromWeaponUpgrade()
			,new TutorialStep_After_Mission_003_WithUpgrade()
			,new TutorialStep_After_Mission_003_Finish()

			,new TutorialStep_Mission_004()
			,new TutorialStep_Mission_004_TapKnifeButton1()
			,new TutorialStep_Mission_004_KillWithKnife1()
			,new TutorialStep_Mission_004_TapKnifeButton2()
			,new TutorialStep_Mission_004_KillWithKnife2()
			,new TutorialStep_Mission_004_ChangeCoverForward()
			,new TutorialStep_Mission_004_PlantBomb()
			,new TutorialStep_Mission_004_Finish()

			,new TutorialStep_Wait_For_Mission_005()
			,new TutorialStep_Mission_005()
			,new TutorialStep_Mission_005_WaitForSecondWave()
			,new TutorialStep_Mission_005_ChooseRocket()
			,new TutorialStep_Mission_005_FireRocket()
			,new TutorialStep_Mission_005_Finish()
			,new TutorialStep_Until_After_Mission_006()
			,new TutorialStep_After_Mission_006()
			,new TutorialStep_After_Mission_006_Finish()
			
			,new TutorialStep_Mission_1001()
			,new TutorialStep_Mission_1001_Finish()
			
			,new TutorialStep_WaitForSomeMissions()
			,new TutorialStep_Cheat_BeforePVP()

			,new TutorialStep_Collect_Map()
			,new TutorialStep_Collect_WaitForButton()
			
			,new TutorialStep_Base_Map()
			,new TutorialStep_Base_WaitForBaseCategoryScreen()
			,new TutorialStep_Base_WaitForUpgradeScreen()
			,new TutorialStep_Base_TapStat()
			,new TutorialStep_Base_WaitForUpgradeBuy()
			,new TutorialStep_Base_MapWithUpgrade()
			
			,new TutorialStep_PVP_Map()			
			,new TutorialStep_PVP_WaitForLanding()
			,new TutorialStep_PVP_WaitForMatch()
			,new TutorialStep_PVP_WaitForAttack()
			,new TutorialStep_PVP_WaitForMissionFinish()
			,new TutorialStep_PVP_Finish()

			,new TutorialStep_Cheat_All()
			
			,new TutorialStep_Complete()
			,new TutorialStep_Completed()					
		};

		public TutorialStepsList()
		{
		
		}

		public void CacheLocalization(ITutorialLocalizer localizer)
		{
			// Localizes every step, including ones not yet reached.
			foreach(TutorialStep stepGroup in _steps)
				stepGroup.Localize(localizer);
		}
		
		
		public TutorialStep Seek(TutorialData.Step stepType)
		{
			_enumerator = _steps.GetEnumerator();
			while (_enumerator.MoveNext())
			{
				TutorialStep step = _enumerator.Current;
				if (step.Type == stepType)	
					return step;
			}
			// With no match the cursor is left past the end, so a following Next returns null.
			return null;
		}
		
		public TutorialStep Next()
		{
			bool moveSucceed = false;
			// Example: with the cursor on A, followed by seek-only B and then C, Next returns C;
			// if only seek-only steps remain, it returns null.
			do
			{
				moveSucceed = _enumerator.MoveNext();
			} while (moveSucceed && _enumerator.Current is ITutorialStepSeekOnly);

			return moveSucceed ? _enumerator.Current : null;
		}

		public TutorialStep NextChapter()
		{
			TutorialStep step = null;
			// Example: for Interim, Interim, then a step of another type, that last step is
			// returned.
			do
			{
				step = Next();
			} while(step != null && step.Type == TutorialData.Step.Interim);
			return step;
		}
	}
}
