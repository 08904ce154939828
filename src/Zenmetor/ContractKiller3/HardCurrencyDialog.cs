using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Tells the player how much hard currency they received (from a video or from mail); the
	/// currency is granted by onClaim when the player takes it. Closed without taking it, onCancel
	/// gets false (nothing was claimed).
	/// </summary>
	public class HardCurrencyDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/HardCurrencyDialog";

		public LabelLocalization Amount;

		private Action _onClaim;
		private Action<bool> _onCancel;

		public static HardCurrencyDialog Create(int amount, Action onClaim, Action<bool> onCancel = null)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as HardCurrencyDialog;
			if (dialog == null)
			{
				return null;
			}

			dialog.Amount.nonLocalizedText = amount.ToString();
			dialog._onClaim = onClaim;
			dialog._onCancel = onCancel;
			dialog.Init();
			return dialog;
		}

		/// <summary>
		/// The ButtonNext of the prefab.
		/// </summary>
		public void OnNext()
		{
			Action onClaim = _onClaim;
			_onClaim = null;
			_onCancel = null;
			onClaim.InvokeEvent();
			Destroy();
		}

		public void OnClose()
		{
			Action<bool> onCancel = _onCancel;
			_onClaim = null;
			_onCancel = null;
			Destroy();
			onCancel.InvokeEvent(false);
		}

		public override void DestroyContent()
		{
			_onClaim = null;
			_onCancel = null;
			base.DestroyContent();
		}
	}
}
