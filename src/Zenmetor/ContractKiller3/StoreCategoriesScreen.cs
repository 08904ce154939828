/*
 * Entry screen of the store. Awake gathers every CategoryPlate among its children. Activation
 * refreshes each plate, subscribes to override changes and tries to show reward alerts and
 * rewards. Deactivation drops all of the screen's subscriptions. While the screen is active, an
 * override change refreshes the badge of each plate.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The store's first screen: one plate per store category, each leading to the store screen of
	/// its category.
	/// </summary>
	public class StoreCategoriesScreen : BaseScreen, IPurchaisingScreen, Message.ISubscriber, MessageOverrideChanged.ISubscriber
	{
		private CategoryPlate[] _plates;

		public override string TopPanelTitle
		{
			get { return "LID_STORE_CATEGORIES_SCREEN_TITLE"; }
		}

		public override BottomBoard.Category BottomBoardCategory
		{
			get { return BottomBoard.Category.Store; }
		}

		public override bool IsCached()
		{
			return true;
		}

		protected override void OnActivate()
		{
			foreach (CategoryPlate plate in _plates)
			{
				plate.OnActivate();
			}

			// The subscription lasts only while the screen is active, because OnDeactivate
			// unsubscribes from everything.
			GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);

			Env.rewardEvents.TryToShowAlert();
			Env.rewardEvents.TryToShowRewards();
		}

		protected override void OnDeactivate()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnOverrideChanged()
		{
			foreach (CategoryPlate plate in _plates)
			{
				plate.RefreshBadge();
			}
		}

		private void Awake()
		{
			_plates = GetComponentsInChildren<CategoryPlate>();
		}
	}
}
