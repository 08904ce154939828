using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.GameplayUtils
{
	/// <summary>
	/// Shown when the player first enters a room with MIN_ENEMIES or more enemies where sticky
	/// grenades can be used: throw one. The room the mission starts in, entered before the hint
	/// begins, counts as entered when it begins.
	/// </summary>
	public class ContextualTutorialStep_Grenade : ContextualTutorialStep, MessagePlayerChangedRoom.ISubscriber
	{
		private const int MIN_ENEMIES = 3;

		public ContextualTutorialStep_Grenade()
			: base(CountableItemType.sticky_grenade, TutorialElements.ItemType.GrenadeButton, "LID_CT_USE_GRENADE")
		{
		}

		public void OnPlayerChangedRoom(Room newRoom)
		{
			bool grenadesAllowed = Array.IndexOf(newRoom.GetAvailableConsumables(), CountableItemType.sticky_grenade) >= 0;
			if (grenadesAllowed && newRoom.UnitController.Units.Count >= MIN_ENEMIES)
				TryToShow();
		}

		protected override void SubscribeToSituation()
		{
			GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);
			OnPlayerChangedRoom(GameplayController.CurrentRoom);
		}
	}
}
