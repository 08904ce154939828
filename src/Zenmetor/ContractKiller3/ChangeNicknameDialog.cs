/*
 * Lets the player change their nickname, either for free or for an hc price. Start fills the input
 * with the current nickname, reads the price and shows the buy or the free button. Update then
 * re-runs Refresh every frame, so the buy button is enabled only while the text differs from the
 * current nickname. Confirming runs local name checks, a currency check and an optional hc
 * confirmation before Buy sends the request. The server response either completes the change or
 * opens an error dialog that reselects the input.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class ChangeNicknameDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/ChangeNicknameDialog";
		
		public UIInput InputControl;
		public GameObject OkButtonFree;
		public GameObject OkButtonBuy;
		public LabelLocalization price;
		private int _costChangeNickname = 0;
		private System.Action _onNicknameChanged;
		
		public static ChangeNicknameDialog Create(System.Action onNicknameChanged)
		{
			ChangeNicknameDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as ChangeNicknameDialog;
			dialog.Init();
			dialog._onNicknameChanged = onNicknameChanged;
			return dialog;
		}
		
		void Start()
		{
			InputControl.validation = UIInput.Validation.None;
			InputControl.onValidate = UIUtil.InputValidationNickName;
			InputControl.keyboardType = UIInput.KeyboardType.NamePhonePad;
			InputControl.value = Env.play.rules.gameState.nickname;
			
			// The price is read once here for the buttons and the checks; Complete reads it again
			// for analytics.
			_costChangeNickname = Env.play.rules.GetChangeNicknamePrice();
			
			OkButtonBuy.SetActive(_costChangeNickname > 0);
			// A price of zero or less counts as free and shows the free button.
			OkButtonFree.SetActive(_costChangeNickname <= 0);
			
			price.nonLocalizedText = _costChangeNickname.ToString();
			
			Refresh();
		}
		
		void Update()
		{
			Refresh();
		}
		
		public void OnNameEntered()
		{
			string nickname = InputControl.value;
			
			// CheckNickname returns a localization id for the first failed rule, or null when the
			// name passes.
			string errorCode = CheckNickname(nickname);
			if(errorCode != null)
			{
				ShowError(errorCode);
				return;
			}
			
			// Free changes skip the currency check.
			if(_costChangeNickname <= 0
				|| Env.play.rules.HasEnoughCurrency(CountableItemType.hc, _costChangeNickname))
			{
				if(_costChangeNickname > 0 && Env.play.NeedHcConfirmDialog(CountableItemType.hc))
				{
					// Buy runs only if the player accepts the confirmation.
					StandardDialog.CreateOKCancel(Strings.GetString("LID_HC_CONFIRM_TITLE"), Strings.GetString("LID_HC_CONFIRM_TEXT"), Buy);
				}
				else
				{
					Buy();
				}
			}
			else
			{
				Env.play.ShowInsufficiencyOf(CountableItemType.hc, false);
			}
		}
		
		private void Buy()
		{
			string nickname = InputControl.value;
			// The auto resolver stays off until the response callback has handled the result.
			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();
			Env.play.ChangeNickname(nickname, delegate(Game.Server.Cmd_changeNickname.Response response)
			{
				DialogWait.HideModal();
				CheckResponse(response);
				Env.netflow.EnableAutoResolver();
			});
		}
		
		private void Refresh()
		{
			if(_costChangeNickname > 0)
			{
				string nickname = InputControl.value;
				// The free button is never disabled; only the paid path requires a changed name.
				bool enabled = Env.play.rules.gameState.nickname.CompareTo(nickname) != 0;
				// Comparing with the collider state applies the button style only when it changes,
				// not on every frame.
				if(OkButtonBuy.collider.enabled != enabled)
				{
					UIUtil.SetUIButtonState(OkButtonBuy, enabled ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled);
					OkButtonBuy.collider.enabled = enabled;
				}
			}
		}
		
		private void SelectInput()
		{
			InputControl.isSelected = true;
		}
		
		private void CheckResponse(Game.Server.Cmd_changeNickname.Response response)
		{
			// Response codes not listed here leave the dialog open with no message.
			switch(response.result)
			{
			case Game.Server.Cmd_changeNickname.Response.Code.OK:
				Complete();
				break;
			case Game.Server.Cmd_changeNickname.Response.Code.INVALID_NICKNAME:
				ShowError("LID_CN_INVALID_NICKNAME");
				break;
			case Game.Server.Cmd_changeNickname.Response.Code.PLAYER_ALREADY_EXISTS:
				ShowError("LID_CN_NAME_ALREADY_EXIST");
				break;
			case Game.Server.Cmd_changeNickname.Response.Code.NOT_ENOUGH_MONEY:
				ShowError("LID_CN_NAME_NOT_ENOUGH_MONEY");
				break;
			}
		}
		
		private void Complete()
		{
			// The price is read before the resource is consumed so that analytics get the amount
			// charged.
			int consumePrice = Env.play.rules.GetChangeNicknamePrice();
			Env.play.rules.ConsumeResourceForChangeNickname();
			Env.gameAnalytics.ECO__CURRENCY_SINK_TO_CHANGE_NICKNAME(consumePrice, CountableItemType.hc);
			
			if(_onNicknameChanged != null)
			{
				_onNicknameChanged.Invoke();
			}
			
			Destroy();
		}
		
		private void ShowError(string errorText)
		{
			StandardDialog.CreateOK(Strings.GetString("LID_CN_ERROR_TITLE"), Strings.GetString(errorText), SelectInput);
		}

		/// <summary>
		/// Rules are checked in order: empty, too short, too long, then characters. For example,
		/// with a minimum of 3, "ab" returns the too-short id.
		/// </summary>
		private static string CheckNickname(string nickname)
		{
			if(nickname.Length == 0)
			{
				return "LID_NICKNAME_EMPTY";
			}
			if(nickname.Length < Env.play.rules.consts.NickNameLengthMin)
			{
				return "LID_NICKNAME_TOO_SHORT";
			}
			if(nickname.Length > Env.play.rules.consts.NickNameLengthMax)
			{
				return "LID_NICKNAME_TOO_LONG";
			}
			if(!UIUtil.AcceptableNameString(nickname))
			{
				return "LID_NICKNAME_INCORRECT_CHARACTERS";
			}

			return null;
		}
	}
}
