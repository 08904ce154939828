/*
 * Extension methods that turn an ObjectiveType into localized text for five contexts: pause,
 * result, start and two briefing lines. One plain method covers the endless-mode line. Each switch
 * maps the same nine objective values to its own key and looks it up through Strings.GetString.
 * Any other value returns a fixed literal instead of throwing, so a new enum member shows that
 * literal until a case is added to every switch.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
		public static class LocalizationHelper
		{	
		/// <summary>
		/// Pause-screen text. KillBoss and KillBossOnly have separate keys, as in every switch
		/// here.
		/// </summary>
		public static string ToLocalizedStringPauseMessage(this ObjectiveType objective)
		{
			switch (objective)
			{
				case ObjectiveType.KillBoss:
					return Strings.GetString("LID_OBJECTIVE_PAUSE_KILL_BOSS");
				case ObjectiveType.KillBossOnly:
					return Strings.GetString("LID_OBJECTIVE_PAUSE_KILL_BOSS_ONLY");
				case ObjectiveType.KillMinionsThenBoss:
					return Strings.GetString("LID_OBJECTIVE_PAUSE_KILL_MINIONS_THEN_BOSS");
				case ObjectiveType.KillBossThenMinions:
					return Strings.GetString("LID_OBJECTIVE_PAUSE_KILL_BOSS_THEN_MINIONS");
				case ObjectiveType.KillBossWithHeadshot:
					return Strings.GetString("LID_OBJECTIVE_PAUSE_KILL_BOSS_WITH_HEADSHOT");
				case ObjectiveType.KillAll:
					return Strings.GetString("LID_OBJECTIVE_PAUSE_KILL_ALL");
				case ObjectiveType.PlantBomb:
					return Strings.GetString("LID_OBJECTIVE_PAUSE_PLANT_BOMB");
				case ObjectiveType.DestroyObject:
					return Strings.GetString("LID_OBJECTIVE_PAUSE_DESTROY_OBJECT");
				case ObjectiveType.StealthSneak:
					return Strings.GetString("LID_OBJECTIVE_PAUSE_STEALTH");
				default:
					// A string literal, not a key, so it reads the same in every language.
					return "LOCALIZATION ERROR";
			}
			
		}
			
		/// <summary>
		/// Result-screen text. The keys follow the pause pattern with RESULT in place of PAUSE; for
		/// example, KillAll maps to LID_OBJECTIVE_RESULT_KILL_ALL.
		/// </summary>
		public static string ToLocalizedStringResultMessage(this ObjectiveType objective)
		{
			switch (objective)
			{
				case ObjectiveType.KillBoss:
					return Strings.GetString("LID_OBJECTIVE_RESULT_KILL_BOSS");
				case ObjectiveType.KillBossOnly:
					return Strings.GetString("LID_OBJECTIVE_RESULT_KILL_BOSS_ONLY");
				case ObjectiveType.KillMinionsThenBoss:
					return Strings.GetString("LID_OBJECTIVE_RESULT_KILL_MINIONS_THEN_BOSS");
				case ObjectiveType.KillBossThenMinions:
					return Strings.GetString("LID_OBJECTIVE_RESULT_KILL_BOSS_THEN_MINIONS");
				case ObjectiveType.KillBossWithHeadshot:
					return Strings.GetString("LID_OBJECTIVE_RESULT_KILL_BOSS_WITH_HEADSHOT");
				case ObjectiveType.KillAll:
					return Strings.GetString("LID_OBJECTIVE_RESULT_KILL_ALL");
				case ObjectiveType.PlantBomb:
					return Strings.GetString("LID_OBJECTIVE_RESULT_PLANT_BOMB");
				case ObjectiveType.DestroyObject:
					return Strings.GetString("LID_OBJECTIVE_RESULT_DESTROY_OBJECT");
				case ObjectiveType.StealthSneak:
					return Strings.GetString("LID_OBJECTIVE_RESULT_STEALTH");
				default:
					return "LOCALIZATION ERROR";
			}
			
		}

		/// <summary>
		/// Takes no objective and is not an extension method. It returns the same key's text on
		/// every call.
		/// </summary>
		public static string ToLocalizedStringEndlessModeMessage()
		{
			return Strings.GetString("LID_OBJECTIVE_ENDLESS_MODE");
		}
		/// <summary>
		/// Start-of-mission text. StealthSneak uses LID_OBJECTIVE_STEALTH_SNEAK, which has no START
		/// segment, so any key renaming by the START pattern must handle it separately.
		/// </summary>
		public static string ToLocalizedStringStartMessage(this ObjectiveType objective)
		{
			switch (objective)
			{
				case ObjectiveType.KillBoss:
					return Strings.GetString("LID_OBJECTIVE_START_KILL_BOSS");
				case ObjectiveType.KillBossOnly:
					return Strings.GetString("LID_OBJECTIVE_START_KILL_BOSS_ONLY");
				case ObjectiveType.KillMinionsThenBoss:
					return Strings.GetString("LID_OBJECTIVE_START_KILL_MINIONS_THEN_BOSS");
				case ObjectiveType.KillBossThenMinions:
					return Strings.GetString("LID_OBJECTIVE_START_KILL_BOSS_THEN_MINIONS");
				case ObjectiveType.KillBossWithHeadshot:
					return Strings.GetString("LID_OBJECTIVE_START_KILL_BOSS_WITH_HEADSHOT");
				case ObjectiveType.KillAll:
					return Strings.GetString("LID_OBJECTIVE_START_KILL_ALL");
				case ObjectiveType.PlantBomb:
					return Strings.GetString("LID_OBJECTIVE_START_PLANT_BOMB");
				case ObjectiveType.DestroyObject:
					return Strings.GetString("LID_OBJECTIVE_START_DESTROY_OBJECT");
				case ObjectiveType.StealthSneak:
					return Strings.GetString("LID_OBJECTIVE_STEALTH_SNEAK");
				default:
					return "LOCALIZATION ERROR";
			}
			
		}
		
		/// <summary>
		/// First briefing line. ToLocalizedStringBriefing2 has cases for the same nine values, so
		/// both briefing lines resolve for any handled objective.
		/// </summary>
		public static string ToLocalizedStringBriefing1(this ObjectiveType objective)
		{
			switch (objective)
			{
				case ObjectiveType.KillBoss:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_KILL_BOSS");
				case ObjectiveType.KillBossOnly:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_KILL_BOSS_ONLY");
				case ObjectiveType.KillMinionsThenBoss:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_KILL_MINIONS_THEN_BOSS");
				case ObjectiveType.KillBossThenMinions:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_KILL_BOSS_THEN_MINIONS");
				case ObjectiveType.KillBossWithHeadshot:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_KILL_BOSS_WITH_HEADSHOT");
				case ObjectiveType.KillAll:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_KILL_ALL");
				case ObjectiveType.PlantBomb:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_PLANT_BOMB");
				case ObjectiveType.DestroyObject:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_DESTROY_OBJECT");
				case ObjectiveType.StealthSneak:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_STEALTH");
				default:
					return "LOCALIZATION ERROR";
			}
			
		}

		/// <summary>
		/// Second briefing line, keyed with BRIEFING_2 where the first uses BRIEFING_1. Adding an
		/// objective means adding a case here and in the four other switches.
		/// </summary>
		public static string ToLocalizedStringBriefing2(this ObjectiveType objective)
		{
			switch (objective)
			{
				case ObjectiveType.KillBoss:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_KILL_BOSS");
				case ObjectiveType.KillBossOnly:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_KILL_BOSS_ONLY");
				case ObjectiveType.KillMinionsThenBoss:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_KILL_MINIONS_THEN_BOSS");
				case ObjectiveType.KillBossThenMinions:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_KILL_BOSS_THEN_MINIONS");
				case ObjectiveType.KillBossWithHeadshot:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_KILL_BOSS_WITH_HEADSHOT");
				case ObjectiveType.KillAll:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_KILL_ALL");
				case ObjectiveType.PlantBomb:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_PLANT_BOMB");
				case ObjectiveType.DestroyObject:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_DESTROY_OBJECT");
				case ObjectiveType.StealthSneak:
					return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_STEALTH");
				default:
					return "LOCALIZATION ERROR";
			}
			
		}
	}

}
