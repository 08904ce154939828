/*
 * Shows the current amount of one countable item type on a label. It updates whenever a
 * MessageCountableAmountChanged message arrives for that type's id. The subscription starts in
 * Start and is removed in OnDestroy.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent(typeof(UILabel))]
	public class ConsumableAmountLabel : MonoBehaviour, Message.ISubscriber, MessageCountableAmountChanged.ISubscriber
	{
		public CountableItemType Type;

		private string _id;
		private LabelLocalization _label;
		
		public void UpdateLabel()
		{
			// Reads the amount from the game rules, unlike the overload below, which takes the
			// amount from the caller.
			UpdateLabel(Env.play.rules.GetAmount(Type));
		}
		
		public void UpdateLabel(long amount)
		{
			if(_label != null)
			{
				_label.nonLocalizedText = amount.ToString();
			}
		}
		
		void Awake()
		{
			// If no LabelLocalization is on the object, every update is skipped.
			_label = GetComponent<LabelLocalization>();
		}
		
		void Start()
		{
			// Nothing is drawn at startup, so the label keeps its prefab text until a message
			// arrives or UpdateLabel is called.
			GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
		}

		void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnCountableAmountChanged(string id, long amount)
		{
			// Messages for other item types are ignored.
			if(id == CountableItem.id(Type))
			{
				UpdateLabel(amount);
			}
		}
	}
}
