using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Common
{
	/// <summary>
	/// The endless mode's tuning, read from the reference when the rules are made: the common values
	/// (with these defaults when the reference lacks them), the floors' scoring by floor, and the
	/// highest weapon tier that the weapons reach.
	/// </summary>
	public class EndlessModeConsts
	{
		/// <summary>
		/// Body skins that open the mode during its early unlock (a comma-separated common value).
		/// </summary>
		public readonly List<string> unlockSkins = new List<string>();

		/// <summary>
		/// Minutes to wait after a checkpoint before the mode can be played again.
		/// </summary>
		public readonly int unlockCooldownPeriod;

		/// <summary>
		/// Floors it takes to gain a full enemy level with the weakest weapon and with the strongest.
		/// </summary>
		public readonly int minimumCompletableFloor;
		public readonly int maximumCompletableFloor;

		/// <summary>
		/// Enemy levels added on the first, second and third floor of every group of three.
		/// </summary>
		public readonly int firstFloorExtraLevels;
		public readonly int secondFloorExtraLevels;
		public readonly int thirdFloorExtraLevels;

		/// <summary>
		/// Tiers added to the player's weapon tier for the enemies' growth per level.
		/// </summary>
		public readonly int extraTiersToDie;

		/// <summary>
		/// The highest stars of any player weapon (at least 1).
		/// </summary>
		public readonly float maxWeaponTier;

		/// <summary>
		/// Scoring of each configured floor, and the highest such floor (0 when none is).
		/// </summary>
		public readonly Dictionary<int, EndlessFloorScoringRef> scoringCache = new Dictionary<int, EndlessFloorScoringRef>();
		public readonly int maxFloorConfigured;

		public EndlessModeConsts(EndlessModeRules rules)
		{
			IReference reference = rules.reference;

			string skins = reference.GetCommonValue("endless_mode_unlock_skins", string.Empty);
			foreach (string skin in skins.Split(','))
			{
				string id = skin.Trim();
				if (id.Length > 0)
				{
					unlockSkins.Add(id);
				}
			}

			unlockCooldownPeriod = reference.GetCommonValue("endless_mode_unlock_cooldown_period", 1440);
			minimumCompletableFloor = reference.GetCommonValue("endless_mode_minimum_completable_floor", 3);
			maximumCompletableFloor = reference.GetCommonValue("endless_mode_maximum_completable_floor", 10);
			firstFloorExtraLevels = reference.GetCommonValue("endless_mode_first_floor_extra_levels", 0);
			secondFloorExtraLevels = reference.GetCommonValue("endless_mode_second_floor_extra_levels", 1);
			thirdFloorExtraLevels = reference.GetCommonValue("endless_mode_third_floor_extra_levels", 2);
			extraTiersToDie = reference.GetCommonValue("endless_mode_extra_tiers_to_die", 1);

			maxWeaponTier = 1f;
			foreach (PlayerWeaponRef weapon in reference.GetAll<PlayerWeaponRef>())
			{
				if (weapon.stars > maxWeaponTier)
				{
					maxWeaponTier = weapon.stars;
				}
			}

			foreach (EndlessFloorScoringRef scoring in reference.GetAll<EndlessFloorScoringRef>())
			{
				scoringCache[scoring.floor] = scoring;
				if (scoring.floor > maxFloorConfigured)
				{
					maxFloorConfigured = scoring.floor;
				}
			}
		}
	}
}
