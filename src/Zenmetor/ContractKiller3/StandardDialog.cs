/*
 * Builds a modal message dialog from a prefab: each public factory picks a layout and forwards to
 * Create, which loads the prefab, fills the labels, stores one positive and one negative action,
 * and shows only the buttons of that layout. The six button handlers share two paths: OK, Yes and
 * Button1 run the positive action, while Cancel, No and Button2 run the negative one, and each
 * path then calls Destroy.
 */
namespace Zenmetor.ContractKiller3
{
	using System;
	using UnityEngine;

	/// <summary>
	/// The plain message dialog: a title, a text and one or two buttons. The buttons of the prefab
	/// are ButtonOK/ButtonCancel, ButtonYes/ButtonNo, and Button1/Button2 with their own captions;
	/// the ones a layout does not use are hidden. Every button runs its action and then closes the
	/// dialog.
	/// </summary>
	public class StandardDialog : ModalDialogContent
	{
		/// <summary>
		/// If the content loaded from this path is not a StandardDialog, Create returns null, so
		/// callers of every factory must check the result.
		/// </summary>
		const string RESOURCE_PATH = "GUI/Common/Prefabs/StandardDialog";

		public LabelLocalization Title;
		public LabelLocalization Text;

		public GameObject ButtonOK;
		public GameObject ButtonCancel;
		public GameObject ButtonYes;
		public GameObject ButtonNo;
		public GameObject Button1;
		public LabelLocalization Button1Label;
		public GameObject Button2;
		public LabelLocalization Button2Label;
		public UIGrid ButtonGrid;

		/// <summary>
		/// OneButton and TwoButton use Button1 and Button2 with caller-given captions; the other
		/// layouts keep the prefab's own captions.
		/// </summary>
		enum Layout { OK, OKCancel, YesNo, TwoButton, OneButton }

		/// <summary>
		/// These are set once in Create and either may be null; for example, CreateOK(title, text)
		/// passes null for both.
		/// </summary>
		Action _onPositive;
		Action _onNegative;

		public static StandardDialog CreateOK(string title, string text)
		{
			return CreateOK(title, text, null);
		}

		public static StandardDialog CreateOK(string title, string text, Action onOK)
		{
			return Create(Layout.OK, title, text, onOK, null, null, null);
		}

		public static StandardDialog CreateOKCancel(string title, string text, Action onOK)
		{
			return CreateOKCancel(title, text, onOK, null);
		}

		public static StandardDialog CreateOKCancel(string title, string text, Action onOK, Action onCancel)
		{
			return Create(Layout.OKCancel, title, text, onOK, onCancel, null, null);
		}

		public static StandardDialog CreateYesNo(string title, string text, Action onYes, Action onNo)
		{
			return Create(Layout.YesNo, title, text, onYes, onNo, null, null);
		}

		/// <summary>
		/// Two buttons with the given captions.
		/// </summary>
		public static StandardDialog CreateTwoButton(string title, string text, Action action1, Action action2, string buttonText1, string buttonText2)
		{
			return Create(Layout.TwoButton, title, text, action1, action2, buttonText1, buttonText2);
		}

		/// <summary>
		/// A single button with the given caption.
		/// </summary>
		public static StandardDialog CreateWithButton(string title, string text, Action action, string buttonText)
		{
			return Create(Layout.OneButton, title, text, action, null, buttonText, null);
		}

		static StandardDialog Create(Layout layout, string title, string text, Action onPositive, Action onNegative, string buttonText1, string buttonText2)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as StandardDialog;
			if (dialog == null)
			{
				return null;
			}

			dialog.Title.nonLocalizedText = title;
			dialog.Text.nonLocalizedText = text;
			dialog._onPositive = onPositive;
			dialog._onNegative = onNegative;

			// Every button's visibility is set for every layout. YesNo, for example, shows
			// ButtonYes and ButtonNo and hides the other four. A button missing from the prefab is
			// skipped by SetButton.
			SetButton(dialog.ButtonOK, layout == Layout.OK || layout == Layout.OKCancel);
			SetButton(dialog.ButtonCancel, layout == Layout.OKCancel);
			SetButton(dialog.ButtonYes, layout == Layout.YesNo);
			SetButton(dialog.ButtonNo, layout == Layout.YesNo);
			SetButton(dialog.Button1, layout == Layout.TwoButton || layout == Layout.OneButton);
			SetButton(dialog.Button2, layout == Layout.TwoButton);

			// A null caption leaves the label's prefab text unchanged. OneButton passes only
			// buttonText1.
			if (dialog.Button1Label != null && buttonText1 != null)
			{
				dialog.Button1Label.nonLocalizedText = buttonText1;
			}
			if (dialog.Button2Label != null && buttonText2 != null)
			{
				dialog.Button2Label.nonLocalizedText = buttonText2;
			}
			// This runs after the buttons are shown or hidden, so the grid arranges the new set.
			if (dialog.ButtonGrid != null)
			{
				dialog.ButtonGrid.Reposition();
			}

			dialog.Init();
			return dialog;
		}

		static void SetButton(GameObject button, bool visible)
		{
			if (button != null)
			{
				button.SetActive(visible);
			}
		}

		public void OnOK()
		{
			OnPositive();
		}

		public void OnCancel()
		{
			OnNegative();
		}

		public void OnYes()
		{
			OnPositive();
		}

		public void OnNo()
		{
			OnNegative();
		}

		public void OnButton1()
		{
			OnPositive();
		}

		public void OnButton2()
		{
			OnNegative();
		}

		void OnPositive()
		{
			// The action runs first; it may hide the dialog itself (ClanContributionScreen does).
			_onPositive.InvokeEvent();
			Destroy();
		}

		void OnNegative()
		{
			_onNegative.InvokeEvent();
			Destroy();
		}

		/// <summary>
		/// Both actions are dropped before the base teardown, so the closed dialog no longer holds
		/// the callers' delegates.
		/// </summary>
		public override void DestroyContent()
		{
			_onPositive = null;
			_onNegative = null;
			base.DestroyContent();
		}
	}
}
