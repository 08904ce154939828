/*
 * Wraps an offerwall SDK as a game service. StartUp initializes it with a player id and hooks the
 * close event. Open mutes music and sounds, shows a modal wait dialog and opens the offerwall;
 * when the wall closes, the dialog is hidden, currency is rechecked and the saved volumes are
 * restored.
 */
using Zenmetor;
using Zenmetor.ContractKiller3;

namespace Services
{
	public class Fyber : Service
	{
		float _volumeMusic;
		float _volumeSounds;

		public bool offerEnabled { get; private set; }

		public void Open()
		{
			_volumeMusic = Zenmetor.SoundManager.SoundManager.Instance.VolumeMusic;
			_volumeSounds = Zenmetor.SoundManager.SoundManager.Instance.VolumeSounds;

			Zenmetor.SoundManager.SoundManager.Instance.VolumeMusic = 0;
			Zenmetor.SoundManager.SoundManager.Instance.VolumeSounds = 0;

			offerEnabled = true;
			DialogWait.ShowModal();
			Zenmetor.Fyber.ShowOfferwall();
		}

		public override void StartUp()
		{
			base.StartUp();
			offerEnabled = false;
			string userId = zenmetor.Gluon.Gluon.Instance.playerInfo.playerId;
			// A config flag swaps the player id for an analytics-provided partner id.
			if ((bool)Env.play.reference.GetCommonValue<bool>("fyber_enable_custom_id", false))
			{
				bool analyticinEnable = (bool)Env.play.reference.GetCommonValue<bool>("fyber_custom_id_with_analytic_enable", false);
				userId = Env.gameAnalytics.GetIdForPartnerSDK(analyticinEnable);
			}
			Zenmetor.Fyber.Init(Env.ids.fyberAppID, userId, Env.ids.fyberSecurityToken, true);
			// Removing before adding keeps a single subscription if StartUp runs more than once.
			Zenmetor.Fyber.onOfferwallClosed -= OnOfferwallClosed;
			Zenmetor.Fyber.onOfferwallClosed += OnOfferwallClosed;
		}

		void OnOfferwallClosed()
		{
			DialogWait.HideModal();
			Env.videoAds.CheckCurrency();
			Env.playhaven.OfferwallClosed();
			Zenmetor.SoundManager.SoundManager.Instance.VolumeMusic = _volumeMusic;
			Zenmetor.SoundManager.SoundManager.Instance.VolumeSounds = _volumeSounds;
			offerEnabled = false;
		}
	}
}
