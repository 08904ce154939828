/*
 * Rate-the-game modal whose message and prize block depend on a configured prize value. All three
 * buttons close it. Rate and don't-remind also report to play, but only while
 * CustomAndroidUtils.onClickFlag is unset.
 */
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class RateMeDialog : ModalDialogContent {

		public GameObject prizedBlock;
		public LabelLocalization message;
		public LabelLocalization prizedValue;

		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/RateMeDialog";

		public static RateMeDialog Create() {
			RateMeDialog result = ModalDialog.CreateFrom(RESOURCE_PATH) as RateMeDialog;
			result.Init();
			return result;
		}

		public override void Init() {
			base.Init();

			long value = Env.play.rules.consts.prizedRateMeValue;
			// A positive value shows the prize block and the incentive text; zero or negative
			// hides the block and uses the plain message.
			prizedBlock.SetActive(0 < value);
            message.nonLocalizedText = value <= 0 ? Strings.GetString("LID_RATE_IF_ENJOY") : Strings.GetString("LID_RATE_IF_ENJOY_INCENTIVIZE");
			prizedValue.nonLocalizedText = value.ToString();
		}

		public void OnRateTapped() {
			OnRatedOrDenied(false);
		    
            // With onClickFlag set, the rate button opens leaderboards instead of the rating flow,
            // and OnRatedOrDenied skips the report.
            if (!CustomAndroidUtils.onClickFlag)
            {
                AIAP_Wrapper.Instance.LaunchRateGame();
            }
            else
            {
                ASocial_Wrapper.Instance.AndroidGameServices.ShowLeaderboards();
            }
		}

		/// <summary>
		/// Only closes the dialog; nothing is reported to play.
		/// </summary>
		public void OnRemindTapped() {
			Destroy();
		}

		public void OnDontRemindTapped() {
			OnRatedOrDenied(true);
            // The flag is cleared after reporting.
            CustomAndroidUtils.onClickFlag = false;
        }

		private void OnRatedOrDenied(bool denied) {
            if (!CustomAndroidUtils.onClickFlag)
            {
                Env.play.OnRatedOrDeniedButtonPressed(denied);
            }
			Destroy();
		}
	}
}
