using System;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.Messages;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A message box of the HUD. The tutorial shows and hides its texts directly; other game code
	/// sends timed messages through MessageShowHUDMessage (the objective intro, for example), which
	/// show unless a message of higher priority is on.
	/// </summary>
	public class GUIMessage : MonoBehaviour, ITutorialEntity, Zenmetor.ContractKiller3.Message.ISubscriber, MessageShowHUDMessage.ISubscriber
	{
		/// <summary>
		/// A timed HUD message: shown for lifeTime seconds, or until isActual returns false.
		/// </summary>
		public class Message
		{
			public string message;
			public float lifeTime;
			public int priority;
			public Func<bool> isActual;
		}

		public LabelLocalization Label;

		/// <summary>
		/// How far the box moves while SetShift(true) is on, e.g. to leave room for a side panel.
		/// </summary>
		public Vector3 ShiftOffset;

		private bool _shifted;
		private Message _timedMessage;
		private float _timeLeft;

		#region ITutorialEntity

		public void Activate()
		{
		}

		public void Deactivate()
		{
			Clear();
		}

		#endregion

		public void ShowLocalized(string messageId)
		{
			Show(Strings.GetString(messageId));
		}

		/// <summary>
		/// Shows the text until Hide; it replaces a timed message.
		/// </summary>
		public void Show(string text)
		{
			_timedMessage = null;
			SetText(text);
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			_timedMessage = null;
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Hides the box and forgets its text and shift.
		/// </summary>
		public void Clear()
		{
			SetText(string.Empty);
			SetShift(false);
			Hide();
		}

		public void SetShift(bool shift)
		{
			if (shift == _shifted)
				return;

			_shifted = shift;
			transform.localPosition += shift ? ShiftOffset : -ShiftOffset;
		}

		public void OnShowHUDMessage(Message message)
		{
			if (_timedMessage != null && _timedMessage.priority > message.priority)
				return;

			SetText(message.message);
			gameObject.SetActive(true);
			_timedMessage = message;
			_timeLeft = message.lifeTime;
		}

		private void Awake()
		{
			GameMessenger.Get<MessageShowHUDMessage>().Subscribe(this);
		}

		private void OnDestroy()
		{
			GameMessenger.Get<MessageShowHUDMessage>().Unsubscribe(this);
		}

		private void Update()
		{
			if (_timedMessage == null)
				return;

			_timeLeft -= Time.deltaTime;
			if (_timeLeft <= 0f || (_timedMessage.isActual != null && !_timedMessage.isActual()))
				Hide();
		}

		private void SetText(string text)
		{
			if (Label != null)
				Label.nonLocalizedText = text;
		}
	}
}
