/*
 * Fills a UIGrid with one perk plate per gameplay effect from the personal contribution rules,
 * each showing that effect's value at a contribution level. The parameterless Init uses the level
 * found for zero experience and never marks plates as in-clan. The profile overload uses the
 * profile's contribution experience and the given clan flag. Both clear earlier plates first and
 * reposition the grid after adding.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class PerksShortPageGrid: MonoBehaviour {
		public LabelLocalization contributionLevel;
		
		private UIGrid _grid;
		private List<PerkItemShortPage> _items = new List<PerkItemShortPage>();
		
		private void Awake() {
			_grid = GetComponent<UIGrid>();
		}

		public void Init() {
			RemoveChildren();
			// Zero experience selects the starting contribution level.
			PersonalContributionLevelRef levelRef = Env.play.rules.GetPersonalRules().FindContributionLevelByXp(0, 0);
			contributionLevel.nonLocalizedText = levelRef.level.ToString();
			// The cast throws InvalidCastException if the personal rules object is not a
			// ClientPersonalRules.
			List<string> gameplayEffects = ((ClientPersonalRules)Env.play.rules.GetPersonalRules()).GetGameplayEffectsFromContribution();
			foreach(var o in gameplayEffects)
			{
				var effect =(GameplayEffectRef)Env.play.reference.Get<GameplayEffectRef>(o);
				var item = PerkItemShortPage.Create();
				_items.Add(item);
				item.Init(effect, GetPerkValueByLevel(effect, levelRef.level), false);
				Utils.PlaceUnder(item.gameObject, _grid.transform);
			}
			
			_grid.Reposition();
		}

		public void Init(IUserProfileData profileData, bool inClan) {
			RemoveChildren();
			
			PersonalContributionLevelRef levelRef = Env.play.rules.GetPersonalRules().FindContributionLevelByXp(profileData.GetPersonalContributionExp(), 0);
			contributionLevel.nonLocalizedText = levelRef.level.ToString();
			List<string> gameplayEffects = ((ClientPersonalRules)Env.play.rules.GetPersonalRules()).GetGameplayEffectsFromContribution();
			foreach(string o in gameplayEffects)
			{
				var effect =(GameplayEffectRef)Env.play.reference.Get<GameplayEffectRef>(o);
				var item = PerkItemShortPage.Create();
				_items.Add(item);
				item.Init(effect, GetPerkValueByLevel(effect, levelRef.level), inClan);
				Utils.PlaceUnder(item.gameObject, _grid.transform);
			}
			
			_grid.Reposition();
		}
		
		/// <summary>
		/// Levels past the table are clamped to its last entry, and a negative level gives 0.
		/// Example: values [1, 1.5, 2] with level 5 use index 2 and return 2.
		/// </summary>
		private float GetPerkValueByLevel(GameplayEffectRef effectRef, int level) {
			float value = 0.0f;
			if (0 <= level) {
				int index = level < effectRef.valuesByLevel.Count ? level : effectRef.valuesByLevel.Count - 1;
				value = effectRef.valuesByLevel[index];
			}
			
			return value;
		}
		
		/// <summary>
		/// Tracked plates are removed and the list is cleared so they are not removed twice; any
		/// other grid children are then destroyed.
		/// </summary>
		private void RemoveChildren() {
			for (int i = 0; i < _items.Count; ++i) {
				_items[i].Remove();
			}
			_items.Clear();
			
			_grid.transform.DestroyChildren();
		}
	}
}
