/*
 * Asks the base step to show the medkit hint when a health change leaves the player's unit below
 * 30 percent of its current maximum health.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.GameplayUtils
{
	/// <summary>
	/// Shown when the player's health first falls below LOW_HEALTH_PORTION: use a medkit.
	/// </summary>
	public class ContextualTutorialStep_Medkit : ContextualTutorialStep, MessageUnitHealthChanged.ISubscriber
	{
		private const float LOW_HEALTH_PORTION = 0.3f;

		public ContextualTutorialStep_Medkit()
			: base(CountableItemType.medkit, TutorialElements.ItemType.MedkitButton, "LID_CT_USE_MEDKIT")
		{
		}

		public void OnUnitHealthChanged(Unit unit)
		{
			if (!(unit is PlayerUnit))
				return;

			float maxHP = unit.destructible.maxHP;
			// A zero maxHP (all health blocked) skips the division. For example, hp 20 of maxHP 80
			// gives 0.25, so the hint is tried.
			if (maxHP > 0f && unit.destructible.hp / maxHP < LOW_HEALTH_PORTION)
				TryToShow();
		}

		protected override void SubscribeToSituation()
		{
			GameMessenger.Get<MessageUnitHealthChanged>().Subscribe(this);
		}
	}
}
