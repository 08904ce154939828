/*
 * Pause menu modal. Create builds it from a prefab, stores the close callback and applies
 * settings. Init fills the objective label according to the mission type, then plays a typing
 * animation. Show subscribes to mission time messages, pauses sfx and sets the Env pause flags;
 * Hide reverses all three. Resuming, confirming forfeit and a negative remaining mission time each
 * hide the dialog and invoke the close callback; forfeit also sends an Exit input message.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.SoundManager;
using Zenmetor.UIAnimation;
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class PauseDialog : ModalDialogContent, Message.ISubscriber, MessageMissionTimeRemaining.ISubscriber {
		private const string RESOURCE_PATH = "GUI/HUD/Prefabs/PauseDialog";

		public SettingsSelectors SettingsSelectors;
		public GameObject ButtonExit;
		public LabelLocalization ObjectiveLabel;

		/// <summary>
		/// Set by Create and invoked through LangUtils.InvokeEvent on every close path: resume,
		/// expired timer and forfeit.
		/// </summary>
		private Action _onClose = null;

		public static PauseDialog Create(Action onClose, GameSettingsData settings) {
			PauseDialog result = ModalDialog.CreateFrom(RESOURCE_PATH) as PauseDialog;
			result._onClose = onClose;
			result.SettingsSelectors.Init(settings);
			// The forfeit button is hidden when the tutorial props request it.
			result.ButtonExit.gameObject.SetActive(!TutorialProps.HideForfeitInPause);
			result.Init();
			return result;
		}

		public void OnForfeitClicked() {
			// Only the yes answer reaches OnForfeitConfirmed; the no answer has no callback and
			// leaves the pause dialog open.
			StandardDialog.CreateYesNo(Strings.GetString("LID_QUIT_CONFIRMATION_TITLE"), Strings.GetString("LID_QUIT_CONFIRMATION_MESSAGE"), OnForfeitConfirmed, (Action)null);
		}

		public void OnForfeitConfirmed() {
			Hide();

			// The close callback runs before Exit is sent. With PauseHandler as creator, the
			// pushed time scale is popped and the pause finished message is sent first.
			LangUtils.InvokeEvent(_onClose);

			GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Exit, true);
		}

		public void OnResumeClicked() {
			// isPause becomes true here and false in Show; PauseHandler.Update combines it with
			// pauseAction to decide whether a pending action opens the pause or resumes.
			Env.isPause = true;
			Env.gameAnalytics.NAV__NAVIGATION("gameplay");
            Close();
		}

        public void OnMissionTimeRemaining(int time) {
            // Only a negative time closes the dialog. The subscription exists only between Show
            // and Hide.
            if (time < 0) {
                Close();
            }
        }

        private void Close() {
			Hide();

			LangUtils.InvokeEvent(_onClose);
		}

		/// <summary>
		/// Examples: 5 gives "+5", -3 gives "-3", and 0 gives "+0" when zeroSign is positive or
		/// "-0" otherwise.
		/// </summary>
		private static string NumberToString(int number, int zeroSign) {
			if (number < 0) {
				return number.ToString();
			}
			if (0 < number) {
				return "+" + number;
			}

			return (0 < zeroSign ? "+" : "-") + number;
		}

		public override void Init() {
			base.Init();

			// The checks run in this order, so the first true flag wins. Ordinary missions fall
			// through to the objective-type switch.
			if (PrototypeGame.Mission.IsChallenge) {
				ObjectiveLabel.nonLocalizedText = Strings.GetString("LID_OBJECTIVE_CHALLENGE");
			} else if (PrototypeGame.Mission.IsPVP) {
				ObjectiveLabel.nonLocalizedText = Strings.GetString("LID_OBJECTIVE_PVP");
            } else if (PrototypeGame.Mission.IsClanWarDuel) {
                ObjectiveLabel.nonLocalizedText = Strings.GetString("LID_OBJECTIVE_PVP_CLAN_WAR_DUEL");
			} else if(PrototypeGame.Mission.IsEndless)
			{
				ObjectiveLabel.nonLocalizedText = LocalizationHelper.ToLocalizedStringEndlessModeMessage();
			} else {
				var missionRef = PrototypeGame.Mission.Ref;
				switch (PrototypeGame.Mission.Ref.objective) {
					case ObjectiveType.DestroyObject:
						// The objective parameter is turned into a separated price string that
						// fills the pause message format.
						string separatedPrice = ObjectiveDestroyObject.GetSeparatedPrice(PrototypeGame.Mission.Ref.objective_parameter);
						ObjectiveLabel.nonLocalizedText = string.Format(missionRef.objective.ToLocalizedStringPauseMessage(), separatedPrice);
						break;
					case ObjectiveType.KillBoss:
					case ObjectiveType.KillBossOnly:
					case ObjectiveType.KillMinionsThenBoss:
					case ObjectiveType.KillBossThenMinions:
					case ObjectiveType.KillBossWithHeadshot:
						// All boss objectives share one path, filling the format with the
						// localized boss name.
						ObjectiveLabel.nonLocalizedText = string.Format(missionRef.objective.ToLocalizedStringPauseMessage(), Strings.GetString(PrototypeGame.Mission.Ref.lid_boss_name));
						break;
					case ObjectiveType.PlantBomb:
						ObjectiveLabel.nonLocalizedText = string.Format(missionRef.objective.ToLocalizedStringPauseMessage(), PrototypeGame.Mission.Ref.objective_parameter);
						break;
					default:
						ObjectiveLabel.nonLocalizedText = missionRef.objective.ToLocalizedStringPauseMessage();
						break;
				}
			}

			// The typing animation is attached to the label and force-played on each Init so the
			// objective text types out.
			UIAnimationTypingTextWithSticking animation = ObjectiveLabel.gameObject.AddMissingComponent<UIAnimationTypingTextWithSticking>();
			animation.Setup(0.4f, 0.2f, 0.5f, 0.5f, Interpolators.EasingType.Linear);
			animation.ForcePlay();
		}

		public override void Show() {
			base.Show();
			
			Env.gameAnalytics.NAV__NAVIGATION("pause");
			
			GameMessenger.Get<MessageMissionTimeRemaining>().Subscribe(this);
			// Sfx is paused over 0.2 seconds; Hide resumes over the same duration.
			SoundManager.SoundManager.Instance.PauseSoundSystem(0.2f, AudioType.Sfx);
			Env.isPause = false;
			Env.pauseMenuShowing = true;
		}

		public override void Hide() {
			Env.pauseMenuShowing = false;
			SoundManager.SoundManager.Instance.ResumeSoundSystem(0.2f, AudioType.Sfx);

			// Unsubscribing here stops timer messages while hidden; OnDestroy repeats it in case
			// the dialog is destroyed while shown.
			GameMessenger.UnsubscribeFromAll(this);

			base.Hide();
		}

        private void OnDestroy() {
            GameMessenger.UnsubscribeFromAll(this);
        }
    }
}
