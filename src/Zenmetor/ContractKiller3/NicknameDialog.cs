/*
 * Lets the player pick a new nickname: the input starts with the current one, is checked locally,
 * then is sent to the server, and the dialog closes only when the server answers OK. OnNameEntered
 * drives the flow, CheckNickname gives the local verdict as a localization id, and CheckResponse
 * turns the server code into closing or an error popup whose dismissal puts focus back on the
 * input.
 */
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	public class NicknameDialog : ModalDialogContent
	{

		const string RESOURCE_PATH = "GUI/Menu/Prefabs/NicknameDialog";

		public UIInput InputControl;
		public UIToggle Toggle;
		public UIWidget Hint;
		System.Action _onNicknameChanged;
		GameObject _parent;

		public static NicknameDialog Create(GameObject parent, System.Action onNicknameChanged)
		{
			// CreateFrom builds the dialog from its prefab; the callback and parent are stored
			// after Init, so neither is set while Init runs.
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as NicknameDialog;
			dialog.Init();
			dialog._onNicknameChanged = onNicknameChanged;
			dialog._parent = parent;
			return dialog;
		}

		void Start()
		{
			InputControl.validation = UIInput.Validation.None;
			// Built-in validation is off so that only the nickname filter shapes what is typed.
			InputControl.onValidate = UIUtil.InputValidationNickName;
			InputControl.keyboardType = UIInput.KeyboardType.NamePhonePad;

			InputControl.value = Env.play.rules.gameState.nickname;
		}

		public void OnDefaultNameToggled() { }

		public void OnNameEntered()
		{
			string nickname = InputControl.value;

			// Case is ignored: with current nickname "Ace", typing "ACE" counts as unchanged and
			// only plays the hint, unless Toggle is on, in which case the same name is still
			// submitted.
			if (((nickname.ToUpper() == Env.play.rules.gameState.nickname.ToUpper()) && (Toggle.value == false)))
			{
				Hint.GetComponent<UIAnimationAutoPlay>().Play();
				return;
			}
			string checkResult = CheckNickname(nickname);
			if (checkResult != null)
			{
				ShowError(checkResult);
				return;
			}
			// Auto-resolving is paused for the round trip and turned back on in the callback only
			// after the response has been handled.
			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();

			Env.play.ChangeNickname(nickname, delegate(Cmd_changeNickname.Response response)
			{
				DialogWait.HideModal();
				CheckResponse(response);
				Env.netflow.EnableAutoResolver();
			});
		}

		void SelectInput()
		{
			InputControl.isSelected = true;
		}

		void CheckResponse(Cmd_changeNickname.Response response)
		{
			// Result codes other than these three do nothing, leaving the dialog open with no
			// message.
			switch (response.result)
			{
				case Cmd_changeNickname.Response.Code.OK:
				{
					Complete();
					break;
				}
				case Cmd_changeNickname.Response.Code.INVALID_NICKNAME:
				{
					ShowError("LID_CN_INVALID_NICKNAME");
					break;
				}
				case Cmd_changeNickname.Response.Code.PLAYER_ALREADY_EXISTS:
				{
					ShowError("LID_CN_NAME_ALREADY_EXIST");
					break;
				}
			}
		}

		void Complete()
		{
			// The caller is notified only while its parent object still exists and is active; the
			// resource is consumed either way.
			if (_parent != null && _parent.activeInHierarchy)
			{
				_onNicknameChanged.InvokeEvent();
			}
			Env.play.rules.ConsumeResourceForChangeNickname();
			Destroy();
		}

		void ShowError(string errorText)
		{
			StandardDialog.CreateOK(Strings.GetString("LID_CN_ERROR_TITLE"), Strings.GetString(errorText), SelectInput);
		}

		/// <summary>
		/// Returns null when the name passes, or the localization id of the first rule it fails;
		/// emptiness is checked before the minimum length, so "" reports empty rather than too
		/// short.
		/// </summary>
		static string CheckNickname(string nickname)
		{
			if (nickname.Length == 0)
			{
				return "LID_NICKNAME_EMPTY";
			}

			if (nickname.Length < Env.play.rules.consts.NickNameLengthMin)
			{
				return "LID_NICKNAME_TOO_SHORT";
			}

			if (nickname.Length > Env.play.rules.consts.NickNameLengthMax)
			{
				return "LID_NICKNAME_TOO_LONG";
			}

			if (!UIUtil.AcceptableNameString(nickname))
			{
				return "LID_NICKNAME_INCORRECT_CHARACTERS";
			}

			return null;
		}
	}
}
