/*
 * Turns a released Escape key into an action for whatever UI is on screen.
 * CustomAndroidUtils.HandleUpdates calls CheckBackKey once Init has created the singleton.
 * CheckBackKey finds objects by name and then runs a matching button's onClick delegates, sets an
 * Env flag, or falls back to the exit prompt. The checks form one ordered if/else chain, so the
 * first matching branch wins and later ones are skipped for that press. EventTrigger and
 * ButtonTrigger differ only in which component's onClick list they run.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3;

public class BackKeyManager
{
	/// <summary>
	/// Stays null until Init runs, so Instance can return null and callers check for that.
	/// </summary>
	private static BackKeyManager _instance;

	private GameObject _mainMenu;

	public static BackKeyManager Instance
	{
		get
		{
			return _instance;
		}
	}

	/// <summary>
	/// Creates the instance only on the first call; later calls keep the existing object.
	/// </summary>
	public static void Init()
	{
		if (_instance == null)
		{
			_instance = new BackKeyManager();
		}
	}

	public void CheckBackKey()
	{
		// Goes on only in the frame Escape is released and while no active LoadingIndicator
		// exists, so presses during loading are ignored. GameObject.Find sees only active objects,
		// and the (bool) casts use Unity's existence test, so hidden or destroyed dialogs never
		// match.
		if (!(Input.GetKeyUp(KeyCode.Escape) && (!GameObject.Find("LoadingIndicator"))))
		{
			return;
		}
		Debug.Log("DDD: Backkey pressed");
		// Branch order is priority order: the ButtonPause case comes first, then tutorial arrows,
		// then named dialogs, then generic buttons, with the exit prompt last.
		if ((bool)GameObject.Find("ButtonPause"))
		{
			if ((bool)GameObject.Find("TutorialLoadingScreen(Clone)"))
			{
				// Inside the ButtonPause case, checks run from the most specific overlay outward.
				// ButtonResume clears isPause and raises pauseAction so the change gets applied.
				Env.isTutorialText = true;
			}
			else if ((bool)GameObject.Find("Button"))
			{
				EventTrigger("Button");
			}
			else if ((bool)GameObject.Find("ButtonResume"))
			{
				Env.isPause = false;
				Env.pauseAction = true;
			}
			else if (!TutorialProps.HideForfeitInPause)
			{
				Env.isPause = true;
				Env.pauseAction = true;
			}
			else if ((bool)GameObject.Find("ButtonNo") && (bool)GameObject.Find("StandardDialog(Clone)"))
			{
				EventTrigger("ButtonNo");
			}
			else
			{
				CustomAndroidUtils.Instance.ExitPrompt();
			}
		}
		else if ((bool)GameObject.Find("TutorialArrow(Clone)"))
		{
			// While a tutorial arrow is shown, only the story, No and OK dialogs are answered.
			// Anything else goes to the exit prompt instead of the general chain below.
			if ((bool)GameObject.Find("Button") && (bool)GameObject.Find("StoryDialog(Clone)"))
			{
				Env.isContinue = true;
			}
			else if ((bool)GameObject.Find("ButtonNo") && (bool)GameObject.Find("StandardDialog(Clone)"))
			{
				EventTrigger("ButtonNo");
			}
			else if ((bool)GameObject.Find("ButtonOK") && (bool)GameObject.Find("StandardDialog(Clone)"))
			{
				EventTrigger("ButtonOK");
			}
			else
			{
				CustomAndroidUtils.Instance.ExitPrompt();
			}
		}
		else if ((bool)GameObject.Find("Button") && (bool)GameObject.Find("StoryDialog(Clone)"))
		{
			Env.isContinue = true;
		}
		else if ((bool)GameObject.Find("ButtonNext") && (bool)GameObject.Find("HardCurrencyDialog(Clone)"))
		{
			ButtonTrigger("ButtonNext");
		}
		else if ((bool)GameObject.Find("Button") && (bool)GameObject.Find("NewBattleLogDialog(Clone)"))
		{
			Env.isBattleLog = true;
		}
		else if ((bool)GameObject.Find("ButtonRestart") && (bool)GameObject.Find("NetworkErrorDialog(Clone)"))
		{
			ButtonTrigger("ButtonRestart");
		}
		else if ((bool)GameObject.Find("ButtonContinue") && (bool)GameObject.Find("UpgradeCompletedWideDialog(Clone)"))
		{
			EventTrigger("ButtonContinue");
		}
		else if ((bool)GameObject.Find("ButtonContinue") && (bool)GameObject.Find("UpgradeCompletedDialog(Clone)"))
		{
			EventTrigger("ButtonContinue");
		}
		else if ((bool)GameObject.Find("GirlStandardDialog(Clone)"))
		{
			if ((bool)GameObject.Find("Button2"))
			{
				EventTrigger("Button2");
			}
			else if ((bool)GameObject.Find("Button1"))
			{
				EventTrigger("Button1");
			}
		}
		else if ((bool)GameObject.Find("CVADialog(Clone)"))
		{
			if ((bool)GameObject.Find("ButtonClose"))
			{
				EventTrigger("ButtonClose");
			}
			else if ((bool)GameObject.Find("ButtonOkay"))
			{
				EventTrigger("ButtonOkay");
			}
			else if ((bool)GameObject.Find("ButtonClaim"))
			{
				Env.isCVA = true;
			}
			else if ((bool)GameObject.Find("ButtonOK"))
			{
				Env.isCVA = true;
			}
		}
		else if ((bool)GameObject.Find("RateMeDialog(Clone)") && (bool)GameObject.Find("ButtonDontRemind"))
		{
			ButtonTrigger("ButtonDontRemind");
		}
		else if (((bool)GameObject.Find("PlayerProfileDialog(Clone)") || (bool)GameObject.Find("ClanOverviewDialog(Clone)") || (bool)GameObject.Find("ClanCreateDialog(Clone)") || (bool)GameObject.Find("PushNotificationDialog(Clone)")) && (bool)GameObject.Find("CloseButton"))
		{
			ButtonTrigger("CloseButton");
		}
		else if ((bool)GameObject.Find("ResultChallengeDialog(Clone)") && (bool)GameObject.Find("ContinueButton"))
		{
			EventTrigger("ContinueButton");
		}
		else if ((bool)GameObject.Find("FacebookShareStoryDialog(Clone)") && (bool)GameObject.Find("ButtonCancel"))
		{
			EventTrigger("ButtonCancel");
		}
		else if ((bool)GameObject.Find("FacebookRewardDialog(Clone)") && (bool)GameObject.Find("ButtonClaim"))
		{
			EventTrigger("ButtonClaim");
		}
		else if ((bool)GameObject.Find("FacebookShareWeaponDialog(Clone)") && (bool)GameObject.Find("CancelButton"))
		{
			EventTrigger("CancelButton");
		}
		else if ((bool)GameObject.Find("FacebookCallToActionDialog(Clone)") && (bool)GameObject.Find("CloseButton"))
		{
			// The condition tests CloseButton, but the delegates run on its child named Button,
			// reached through the slash path.
			EventTrigger("CloseButton/Button");
		}
		else if ((bool)GameObject.Find("FreeItemsDialog(Clone)") && (bool)GameObject.Find("ButtonClose"))
		{
			EventTrigger("ButtonClose");
		}
		else if ((bool)GameObject.Find("BlackListDialog(Clone)") && (bool)GameObject.Find("CloseButton"))
		{
			ButtonTrigger("CloseButton");
		}
		else if ((bool)GameObject.Find("CommonInputDialog(Clone)") && (bool)GameObject.Find("ButtonCancel"))
		{
			EventTrigger("ButtonCancel");
		}
		else if ((bool)GameObject.Find("ButtonClaim") && (bool)GameObject.Find("DropDialog(Clone)"))
		{
			Env.isDD = true;
		}
		else if ((bool)GameObject.Find("ButtonExit") && (bool)GameObject.Find("OneTimeOfferDialogPack(Clone)"))
		{
			ButtonTrigger("ButtonExit");
		}
		else if ((bool)GameObject.Find("ButtonClaim") && (bool)GameObject.Find("CraftPartRewardDialog(Clone)"))
		{
			EventTrigger("ButtonClaim");
		}
		else if ((bool)GameObject.Find("Button") && (bool)GameObject.Find("BragInputDialog(Clone)"))
		{
			EventTrigger("Button");
		}
		else if ((bool)GameObject.Find("ButtonRetry") && (bool)GameObject.Find("NetworkErrorDialog(Clone)"))
		{
			ButtonTrigger("ButtonRetry");
		}
		else if ((bool)GameObject.Find("ButtonExit") && (bool)GameObject.Find("OneTimeOfferDialogItem(Clone)"))
		{
			ButtonTrigger("ButtonExit");
		}
		else if ((bool)GameObject.Find("ButtonOK") && (bool)GameObject.Find("LimitedTimeOfferDialog(Clone)"))
		{
			EventTrigger("ButtonOK");
		}
		else if ((bool)GameObject.Find("SupportDroneHelpDialog(Clone)") && (bool)GameObject.Find("OkButton"))
		{
			EventTrigger("OkButton");
		}
		else if ((bool)GameObject.Find("DetailsButton") && (bool)GameObject.Find("VIPEventStartedDialog(Clone)"))
		{
			ButtonTrigger("DetailsButton");
		}
		else if ((bool)GameObject.Find("Button") && (bool)GameObject.Find("VIPEventDetailsDialog(Clone)"))
		{
			Env.isVIPText = true;
		}
		else if ((bool)GameObject.Find("ButtonClaim") && (bool)GameObject.Find("VIPEventRewardDialog(Clone)"))
		{
			EventTrigger("ButtonClaim");
		}
		else if ((bool)GameObject.Find("OkButton"))
		{
			EventTrigger("OkButton");
		}
		else if ((bool)GameObject.Find("ButtonExit") && (bool)GameObject.Find("VIPEventWeaponDetailsDialog(Clone)"))
		{
			ButtonTrigger("ButtonExit");
		}
		else if ((bool)GameObject.Find("ButtonNo") && (bool)GameObject.Find("StandardDialog(Clone)"))
		{
			EventTrigger("ButtonNo");
		}
		else if ((bool)GameObject.Find("ButtonCancel") && (bool)GameObject.Find("StandardDialog(Clone)"))
		{
			EventTrigger("ButtonCancel");
		}
		else if ((bool)GameObject.Find("ButtonOK") && (bool)GameObject.Find("IAPPurchaisedDialog(Clone)"))
		{
			ButtonTrigger("ButtonOK");
		}
		else if ((bool)GameObject.Find("ButtonOK"))
		{
			EventTrigger("ButtonOK");
		}
		else if ((bool)GameObject.Find("WhatsNewDialog(Clone)"))
		{
			Env.isWhatsNew = true;
		}
		else if ((bool)GameObject.Find("PVPDropTableDialog(Clone)"))
		{
			ButtonTrigger("CloseButton");
		}
		else if ((bool)GameObject.Find("CloseButton") && (bool)GameObject.Find("CurrencyConversionDialog(Clone)"))
		{
			ButtonTrigger("CloseButton");
		}
		else if ((bool)GameObject.Find("TrapsInformationDialog(Clone)") && (bool)GameObject.Find("CloseButton"))
		{
			ButtonTrigger("CloseButton");
		}
		else if ((bool)GameObject.Find("EndlessModeBankDialog(Clone)") && (bool)GameObject.Find("CloseButton"))
		{
			ButtonTrigger("CloseButton");
		}
		else if ((bool)GameObject.Find("IAPPurchaseRewardDialog(Clone)") && (bool)GameObject.Find("CloseButton"))
		{
			ButtonTrigger("CloseButton");
		}
		else if ((bool)GameObject.Find("PersonalContributionInfoDialog(Clone)") && (bool)GameObject.Find("CloseButton"))
		{
			ButtonTrigger("CloseButton");
		}
		else if ((bool)GameObject.Find("CloseButton"))
		{
			Env.isBankOpen = true;
		}
		else if ((bool)GameObject.Find("ClaimButton") && (bool)GameObject.Find("StoreScreen(Clone)"))
		{
			ButtonTrigger("ClaimButton");
		}
		else if ((bool)GameObject.Find("IconClose"))
		{
			Env.isTongue = true;
		}
		else if ((bool)GameObject.Find("StopButton"))
		{
			ButtonTrigger("StopButton");
		}
		else if ((bool)GameObject.Find("ButtonBack"))
		{
			// Fires only while ScreensManager allows switching; otherwise the press is swallowed
			// with no fallback.
			if (ScreensManager.Instance.IsSwitchEnabled)
			{
				EventTrigger("ButtonBack");
			}
		}
		else if ((bool)GameObject.Find("7. ButtonCampaign"))
		{
			EventTrigger("7. ButtonCampaign");
		}
		else if (CheckSidePanel())
		{
			Env.isSidePanel = true;
		}
		else if ((bool)GameObject.Find("ResultDialog(Clone)"))
		{
			if ((bool)GameObject.Find("LeaveButton"))
			{
				EventTrigger("LeaveButton");
			}
			else if ((bool)GameObject.Find("Button1X"))
			{
				EventTrigger("Button1X");
			}
		}
		else if ((bool)GameObject.Find("LeaveButton"))
		{
			EventTrigger("LeaveButton");
		}
		else
		{
			CustomAndroidUtils.Instance.ExitPrompt();
		}
	}

	/// <summary>
	/// Returns true at the first active GameObject whose name contains SidePanel (case-sensitive)
	/// and false when none does. Its cost grows with the object count.
	/// </summary>
	public bool CheckSidePanel()
	{
		object[] array = GameObject.FindObjectsOfType(typeof(GameObject));
		GameObject[] array3 = array as GameObject[];
		foreach (GameObject gameObject in array3)
		{
			if (gameObject.name.Contains("SidePanel"))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Runs the onClick delegates of the UIEventTrigger on the active object with this name or
	/// path. The object must exist and carry that component; if the object is missing, the
	/// GetComponent call throws.
	/// </summary>
	private void EventTrigger(string name)
	{
		EventDelegate.Execute(GameObject.Find(name).GetComponent<UIEventTrigger>().onClick);
	}

	/// <summary>
	/// Same as EventTrigger but runs the UIButton's onClick list. Each branch must pick the method
	/// that matches the component its dialog uses.
	/// </summary>
	private void ButtonTrigger(string name)
	{
		EventDelegate.Execute(GameObject.Find(name).GetComponent<UIButton>().onClick);
	}
}
