using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;

namespace Zenmetor.GameplayUtils
{
	/// <summary>
	/// A hint that a mission shows once, when its situation first comes up: it hands the player one
	/// item of its type for free, points at the item's button and is done when that item is used.
	/// Once done it is never shown again (PlayerPrefs). An item that was handed out and not used by
	/// the end of the mission is taken back.
	/// </summary>
	public abstract class ContextualTutorialStep : Message.ISubscriber, MessageCountableAmountChanged.ISubscriber
	{
		private const string SHOWN_KEY_PREFIX = "contextual_tutorial_shown_";

		private readonly CountableItemType _itemType;
		private readonly TutorialElements.ItemType _button;
		private readonly string _messageId;

		private Services.ContextualTutorial _owner;
		private bool _active;
		private long _countWithGivenItem;
		private UIWidget _blinkingButton;

		protected ContextualTutorialStep(CountableItemType itemType, TutorialElements.ItemType button, string messageId)
		{
			_itemType = itemType;
			_button = button;
			_messageId = messageId;
		}

		public bool WasShown
		{
			get { return PlayerPrefs.GetInt(ShownKey, 0) == 1; }
		}

		/// <summary>
		/// Starts watching for the situation of the hint, for one mission.
		/// </summary>
		public void Begin(Services.ContextualTutorial owner)
		{
			_owner = owner;
			GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
			SubscribeToSituation();
		}

		/// <summary>
		/// Stops watching; a hint still on is removed and its free item taken back.
		/// </summary>
		public void End()
		{
			GameMessenger.UnsubscribeFromAll(this);

			if (_active)
			{
				_active = false;
				HideHint();
				Env.play.rules.gameState.Inventory.ConsumeItem(ItemId, 1);
			}
			_owner = null;
		}

		public void OnCountableAmountChanged(string id, long amount)
		{
			if (!_active || id != ItemId || amount >= _countWithGivenItem)
				return;

			_active = false;
			PlayerPrefs.SetInt(ShownKey, 1);
			PlayerPrefs.Save();
			HideHint();

			Services.ContextualTutorial owner = _owner;
			End();
			owner.OnTutorialCompleted(this);
		}

		protected abstract void SubscribeToSituation();

		/// <summary>
		/// The situation came up: the hint shows unless another one is on.
		/// </summary>
		protected void TryToShow()
		{
			if (_active || _owner == null || !_owner.TryToActivate(this))
				return;

			_active = true;
			var inventory = Env.play.rules.gameState.Inventory;
			inventory.AddCountableItem(ItemId, 1);
			_countWithGivenItem = inventory.GetCountableItemCount(ItemId);
			GameMessenger.Get<MessageCountableAmountChanged>().Send(ItemId, _countWithGivenItem);

			ShowHint();
		}

		private string ItemId
		{
			get { return CountableItem.id(_itemType); }
		}

		private string ShownKey
		{
			get { return SHOWN_KEY_PREFIX + ItemId; }
		}

		private void ShowHint()
		{
			TutorialHUD hud = Object.FindObjectOfType<TutorialHUD>();
			if (hud == null)
				return;

			if (hud.Message != null)
				hud.Message.ShowLocalized(_messageId);

			TutorialElement button = hud.Elements != null ? hud.Elements.GetFirst(_button) : null;
			if (button != null && button.Sprite != null)
			{
				_blinkingButton = button.Sprite;
				UIAnimationPresets.StartTutorialBlinking(_blinkingButton);
				TutorialArrow.Instance.PointAt(_blinkingButton, UIWidget.Pivot.Top);
			}
		}

		private void HideHint()
		{
			if (_blinkingButton != null)
			{
				UIAnimationPresets.StopTutorialBlinking(_blinkingButton);
				_blinkingButton = null;
				TutorialArrow.Instance.Hide();
			}

			TutorialHUD hud = Object.FindObjectOfType<TutorialHUD>();
			if (hud != null && hud.Message != null)
				hud.Message.Hide();
		}
	}
}
