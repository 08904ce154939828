using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class GameVersionConverter_3_0_0 : IGameVersionConverter
	{
		public GameState Convert(GameState gameState, IReference reference)
		{
			// The reference names the mission that earns support drone rewards. If the player has
			// completed it, each reward is resolved through its store item to the entity it sells.
			string missionId = RefUtils.GetString(reference, "support_drone_mission");

			CompletedMissionData mission = gameState.PlayerData.CompletedMissions_02.Find(m => m.Id == missionId);
			if (mission != null)
			{
				List<string> rewards = RefUtils.GetListOfString(reference, "rewards_for_support_drone_mission");
				foreach (var rewardName in rewards)
				{
					StoreItemRef storeItem = reference.Get<StoreItemRef>(rewardName);
					// Unknown reward names are skipped. An entity lookup that yields null fails
					// every is test below, so it also adds nothing.
					if (storeItem != null)
					{
						EntityRef entity = reference.Get<EntityRef>(storeItem.Get_item_id());
						// The order of checks matters: a drone or drone weapon is handled before
						// the countable test, so only the first matching branch applies.
						if (entity is SupportDroneRef)
							gameState.Inventory.SetSupportDrone(entity.id);
						else if (entity is SupportDroneWeaponRef)
							gameState.Inventory.AddSupportDroneWeapon(entity.id);
						else if (entity is ICountableRef)
							gameState.Inventory.AddCountableItem(entity.id, storeItem.amount);
					}				
				}
			}

			return gameState;
		}
	}
}
