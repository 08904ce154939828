/*
 * Base for entries shown only to a segment of players. Conditions cover money spent, guns owned or
 * not, weapon recipes, part counts, base tier, and mission and clan level windows. Most conditions
 * have a getter that returns an override when present and the stored value otherwise. The
 * part-count conditions instead come from lists that Refresh parses into ints, including any
 * override. Their getters return those parsed lists, which are empty before the first Refresh.
 * IAPRef and OneTimeOfferRef call this Refresh before their own work.
 */
using System.Collections.Generic;
using System;

namespace Zenmetor.ContractKiller3.Model
{
    public class SegmentatedEntityRef : EntityRef, IOverridableRef
	{
		public float money_spent_more_than_x;
		public float money_spent_less_than_x;

		public List< string > owns_guns_some = new List<string>();
		public List< string > owns_guns_all = new List<string>();

		public List< string > not_owns_guns_some = new List<string>();
		public List< string > not_owns_guns_all = new List<string>();

		public List< string > craft_weapon_recipe = new List<string>();

		public List< string > have_more_than_x_parts = new List<string>();
		public List< string > have_less_than_x_parts = new List<string>();
		/// <summary>
		/// Filled only by Refresh, which clears and refills these same instances. Lists already
		/// handed out by the getters therefore change on the next Refresh.
		/// </summary>
		private List< int > parsed_have_more_than_x_parts = new List<int>();
		private List< int > parsed_have_less_than_x_parts = new List<int>();

		public float player_base_tier_more_than_x;

		public float player_base_tier_less_than_x;

		public string hidden_before_mission;

		public string hidden_after_mission;

		public int hidden_before_clan_level;

		public int hidden_after_clan_level;

		public SegmentatedEntityRef()
		{
		}

		public float Get_money_spent_more_than_x()
		{
			return GetOverrideOrDefault("money_spent_more_than_x", money_spent_more_than_x);
		}

		public float Get_money_spent_less_than_x()
		{
			return GetOverrideOrDefault("money_spent_less_than_x", money_spent_less_than_x);
		}

		public List< string > Get_owns_guns_some()
		{
			return  GetOverrideOrDefault( "owns_guns_some", owns_guns_some );
		}

		public List< string > Get_owns_guns_all()
		{
			return  GetOverrideOrDefault( "owns_guns_all", owns_guns_all );
		}

		public List< string > Get_not_owns_guns_some()
		{
			return GetOverrideOrDefault( "not_owns_guns_some", not_owns_guns_some );
		}

		public List< string > Get_not_owns_guns_all()
		{
			return GetOverrideOrDefault( "not_owns_guns_all", not_owns_guns_all );
		}

		public List< string > Get_craft_weapon_recipe()
		{
			return GetOverrideOrDefault( "craft_weapon_recipe", craft_weapon_recipe );
		}

		/// <summary>
		/// Returns the ints parsed at the last Refresh, not a fresh override lookup.
		/// </summary>
		public List< int > Get_have_more_than_x_parts()
		{
			return parsed_have_more_than_x_parts;
		}
		
		public List< int > Get_have_less_than_x_parts()
		{
			return parsed_have_less_than_x_parts;
		}

		public float Get_player_base_tier_more_than_x()
		{
			return GetOverrideOrDefault("player_base_tier_more_than_x", player_base_tier_more_than_x);
		}

		public float Get_player_base_tier_less_than_x()
		{
			return GetOverrideOrDefault("player_base_tier_less_than_x", player_base_tier_less_than_x);
		}

		public string Get_hidden_before_mission()
		{
			return GetOverrideOrDefault("hidden_before_mission", hidden_before_mission);
		}

		public string Get_hidden_after_mission()
		{
			return GetOverrideOrDefault("hidden_after_mission", hidden_after_mission);
		}

		public int Get_hidden_before_clan_level()
		{
			return GetOverrideOrDefault( "hidden_before_clan_level", hidden_before_clan_level );
		}

		public int Get_hidden_after_clan_level()
		{
			return GetOverrideOrDefault( "hidden_after_clan_level", hidden_after_clan_level );
		}

		/// <summary>
		/// The override lookup happens here. Each entry must be an integer string, so ["3","5"]
		/// gives [3, 5]. A non-integer entry throws partway through, leaving its list partly
		/// filled.
		/// </summary>
		public virtual void Refresh()
		{
			var have_more_than_x_parts_strings = GetOverrideOrDefault( "have_more_than_x_parts", have_more_than_x_parts );
			var have_less_than_x_parts_strings = GetOverrideOrDefault( "have_less_than_x_parts", have_less_than_x_parts );

			parsed_have_more_than_x_parts.Clear();
			parsed_have_less_than_x_parts.Clear();

			have_more_than_x_parts_strings.ForEach( p => parsed_have_more_than_x_parts.Add( Int32.Parse( p ) ) );
			have_less_than_x_parts_strings.ForEach( p => parsed_have_less_than_x_parts.Add( Int32.Parse( p ) ) );
		}

		public void Check()
		{
		}

		/// <summary>
		/// Resolves each id as a PlayerWeaponRef. A null list is skipped.
		/// </summary>
		private void CheckWeapons(List<string> weaponsIds)
		{
			if (weaponsIds == null)
			{
				return;
			}
			foreach (string weaponId in weaponsIds)
			{
				reference.Get<PlayerWeaponRef>(weaponId);
			}
		}
	}
}
