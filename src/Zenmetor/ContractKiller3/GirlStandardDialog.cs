/*
 * General modal with a title, text and up to two buttons. Each button is shown only when its
 * action is non-null, and the grid is repositioned so the visible buttons are laid out. Pressing a
 * button runs its action and then destroys the dialog.
 */
namespace Zenmetor.ContractKiller3
{
	using System;
	using UnityEngine;

	public class GirlStandardDialog : ModalDialogContent
	{
		const string RESOURCE_PATH = "GUI/Common/Prefabs/GirlStandardDialog";

		public LabelLocalization Title;
		public LabelLocalization Text;
		public GameObject Button1;
		public LabelLocalization Button1Label;
		public GameObject Button2;
		public LabelLocalization Button2Label;
		public UIGrid ButtonGrid;

		Action _onButton1;
		Action _onButton2;

		public static GirlStandardDialog Create(string title, string text, string buttonText1, Action action1, string buttonText2, Action action2)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as GirlStandardDialog;

			dialog.Title.nonLocalizedText = title;
			dialog.Text.nonLocalizedText = text;

			dialog.Button1.SetActive(action1 != null);
			dialog.Button1Label.nonLocalizedText = buttonText1;
			dialog._onButton1 = action1;

			dialog.Button2.SetActive(action2 != null);
			dialog.Button2Label.nonLocalizedText = buttonText2;
			dialog._onButton2 = action2;

			dialog.ButtonGrid.Reposition();

			dialog.Init();
			return dialog;
		}

		public void OnButton1()
		{
			_onButton1.InvokeEvent();
			Destroy();
		}
		public void OnButton2()
		{
			_onButton2.InvokeEvent();
			Destroy();
		}

		public override void DestroyContent()
		{
			// Clearing the actions on destroy means the closed dialog no longer holds the callers'
			// delegates.
			_onButton1 = null;
			_onButton2 = null;
			base.DestroyContent();
		}
	}
}
