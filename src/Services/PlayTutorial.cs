/*
 * Applies tutorial step changes. The rules are updated and step-specific local effects run
 * immediately, then the step is sent to the server; cheat steps have their effects only after the
 * server answers. Local effects add the tutorial assault weapon or send a weapon-upgrade message,
 * and report the item to analytics as a tutorial source. Cheat steps restart the tutorial, then
 * restart the environment once the network queue has flushed.
 */
using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Services
{
	public static class PlayTutorial
	{
		/// <summary>
		/// The order is fixed: rules first, local pre-step effects next, the server command last.
		/// Post-step effects wait for the response.
		/// </summary>
		public static void SetStep(PlayRules rules, TutorialData.Step tutorialStep)
		{
			rules.SetTutorialStep(tutorialStep);
			SetPreStepLocal(tutorialStep);

			Env.cgs.SendCmd_setTutorialStep(new Cmd_setTutorialStep.Request.Parameters {step = tutorialStep}, s =>
			{
				SetPostStepLocal(tutorialStep);
			});
		}

		public static void SetPreStepLocal(TutorialData.Step tutorialStep)
		{
			// Steps not listed here have no immediate local effect.
			switch (tutorialStep)
			{
				case TutorialData.Step.After_Mission_001_WithAssault:
					After_Mission_001_WithAssault(); break;
				case TutorialData.Step.After_Mission_003_WithUpgrade:
					After_Mission_003_WithUpgrade(); break;
				case TutorialData.Step.BaseWithUpgrade:
					BaseWithUpgrade(); break;
			}
		}

		public static void SetPostStepLocal(TutorialData.Step tutorialStep)
		{
			switch (tutorialStep)
			{
				case TutorialData.Step.Cheat_BeforePVP:
				case TutorialData.Step.Cheat_All:
					Cheat(); break;
			}
		}

		private static void After_Mission_001_WithAssault()
		{
			AddWeapon(WeaponType.Assault);
			// Reports the store item whose item id matches the tutorial assault weapon id; Find
			// yields the default value when nothing matches.
			Env.gameAnalytics.ECO__ITEM_SOURCE(Env.play.rules.reference.GetAll<StoreItemRef>().Find((item) => { return item.item_id == PlayRulesTutorial.GetAssaultWeaponId(Env.play.rules.reference); }), EventSource.Tutorial);
		}

		private static void After_Mission_003_WithUpgrade()
		{
			var weapon = PlayRulesTutorial.GetWeaponForUpgradeRef(Env.play.reference);
			var upgradeRef = PlayRulesTutorial.GetWeaponUpgradeRef(Env.play.reference);
			// The store item is resolved before the upgrade is applied, so analytics can name both
			// the item and the weapon.
			var item = Env.play.rules.GetStoreItemForWeaponUpgrade(weapon, upgradeRef);
			AddWeaponUpgrade(weapon, upgradeRef);
			Env.gameAnalytics.ECO__ITEM_SOURCE(item, EventSource.Tutorial, null, upgradeRef, weapon);
		}

		private static void BaseWithUpgrade()
		{
			AddBaseUpgrade(PlayRulesTutorial.GetBaseUpgradeRef(Env.play.reference));

			Env.gameAnalytics.ECO__ITEM_SOURCE(Env.play.rules.reference.GetAll<StoreItemRef>().Find((item) => { return item.item_id == PlayRulesTutorial.GetBaseUpgradeRef(Env.play.rules.reference).id; }), EventSource.Tutorial);
		}

		private static void Cheat()
		{
			Env.tutorial.Restart();
			// Env.Restart runs only after queued network operations have flushed.
			Env.netflow.FlushOperationsQueue(Env.Restart);
		}

		private static void ClearWeapons()
		{
			Env.player.ClearWeapons();
		}

		private static void AddWeapon(WeaponType weaponType)
		{
			Env.player.AddWeapon(Env.play.reference, Env.play.rules.GetEquippedWeaponByType(weaponType));
		}

		private static void AddWeaponUpgrade(PlayerWeaponRef weapon, WeaponUpgradeRef upgradeRef)
		{
			// The upgrade is applied by listeners of this message, not by this method.
			GameMessenger.Get<MessageWeaponUpgradeBought>().Send(weapon, upgradeRef);
		}

		private static void AddBaseUpgrade(BaseUpgradeRef upgradeRef)
		{
		}

		private static void AddAllEquipedWeapons()
		{
			// Adds each weapon id currently equipped in the inventory to the player.
			foreach (var weaponId in Env.play.rules.gameState.Inventory.GetEquippedWeaponIds())
			{
				Env.player.AddWeapon(Env.play.reference, Env.play.reference.Get<WeaponRef>(weaponId));								
			}
		}
	}
}
