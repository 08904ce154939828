/*
 * A segmented offer tied to a mission and a store item, with localized title and text ids. Every
 * raw field is read through an override-aware getter. Refresh converts the mission result names
 * and the monetization string into enum values. MissionResultTypes and HasMonetized are only set
 * once Refresh has run.
 */
using System.Collections.Generic;
using System;

namespace Zenmetor.ContractKiller3.Model
{
	public class OneTimeOfferRef : SegmentatedEntityRef, ILocRef
	{
		public string mission_id;// optional
		public string store_item_id;// optional
		public string has_monetized;
		public List<string> mission_results;

		public string Get_mission_id()
		{
			return GetOverrideOrDefault("mission_id", mission_id);
		}

		public string Get_store_item_id()
		{
			return GetOverrideOrDefault("store_item_id", store_item_id);
		}

		public string Get_has_monetized()
		{
			return GetOverrideOrDefault("has_monetized", has_monetized);
		}

		public string lid { get; set; }

		public string Get_lid()
		{
			return GetOverrideOrDefault("lid", lid);
		}

		public string lid_title { get; set; }

		public string Get_lid_title()
		{
			return GetOverrideOrDefault("lid_title", lid_title);
		}
		
		public List<string> Get_mission_results() {
			return GetOverrideOrDefault("mission_results", mission_results);
		}

		/// <summary>
		/// After Refresh this list always has at least one element.
		/// </summary>
		public List<MissionResultType> MissionResultTypes { get; private set; }
		public MonetizationType HasMonetized { get; private set; }

		public override void Refresh()
		{
			base.Refresh();

			MissionResultTypes = GetMissionResultTypes(Get_mission_results());
			HasMonetized = GetMonetizationType(Get_has_monetized());
		}

		/// <summary>
		/// Names are parsed case-insensitively, so "win" and "WIN" match the same value. An unknown
		/// name makes Enum.Parse throw. A null or empty list becomes [Any], so leaving the field
		/// out means any mission result qualifies.
		/// </summary>
		private List<MissionResultType> GetMissionResultTypes(List<string> reasons)
		{
			List<MissionResultType> result = new List<MissionResultType>();
			if (reasons != null)
			{
				foreach (var reason in reasons)
				{
					var type = (MissionResultType)Enum.Parse(typeof(MissionResultType), reason, true);
					result.Add(type);
				}
			}
			if (result.Count == 0)
			{
				result.Add(MissionResultType.Any);
			}
			return result;
		}

		private MonetizationType GetMonetizationType(string hasMonetized)
		{
			// A null or empty string gives Any. Any other string goes through
			// EnumParseCache.Parse.
			if (string.IsNullOrEmpty(hasMonetized))
			{
				return MonetizationType.Any;
			}
			else
			{
				return (MonetizationType)EnumParseCache.Parse(typeof(MonetizationType), hasMonetized);
			}
		}
	}
}
