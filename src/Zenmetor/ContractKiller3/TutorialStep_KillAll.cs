using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Completes when, after an enemy died during the step, no enemy of the player's room is left
	/// alive.
	/// </summary>
	public abstract class TutorialStep_KillAll : TutorialStep_InMission
		, MessageUnitDied.ISubscriber
	{
		protected TutorialStep_KillAll(string messageId)
			: base(messageId)
		{
		}

		protected override void SubscribeToAction()
		{
			GameMessenger.Get<MessageUnitDied>().Subscribe(this);
		}

		public void OnUnitDied(Unit unit, IWeapon weapon, Hitable hitable)
		{
			if (!(unit is PlayerUnit) && RoomCleared())
				RoomWasCleared();
		}

		/// <summary>
		/// By default the step is done.
		/// </summary>
		protected virtual void RoomWasCleared()
		{
			Done();
		}

		private static bool RoomCleared()
		{
			foreach (Unit unit in GameplayController.CurrentRoom.UnitController.Units)
			{
				if (!unit.destructible.isDestructed)
					return false;
			}
			return true;
		}
	}
}
