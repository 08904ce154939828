/*
 * Shows a rewarded video wall through the Zenmetor.DoMobVideo plugin and asks the game server to
 * grant the reward. StartUp reads the enable flag, seeds the next-available date on first run and
 * subscribes to the reward, close and load-failure events. Open mutes music and sounds, keeps
 * their previous levels, shows a modal wait dialog and presents the wall; closing or failing to
 * load restores the levels. The server's reply sets when the next video becomes available.
 */
using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Services
{
    public class DoMobVideo : Service
    {
        private const string DoMobVideosReward = "do_mob_video_reward_amount";
        private const string DoMobVideoAvailableDate = "DO_MOB_VIDEO_AVAILABLE_DATE";
        /// <summary>
        /// True from Open until the wall closes or fails to load.
        /// </summary>
        public bool offerEnabled { get; private set; }

        private int _maxCount;
        private float _volumeMusic;
        private float _volumeSounds;

        private bool _doMobVideoEnabled;

        public bool IsVideosAvailable {
            get
            {
                // Returning here first keeps Parse away from a date that StartUp seeds only when
                // the feature is enabled.
                if (!_doMobVideoEnabled)
                    return false;

                System.DateTime nextAvailableDate = System.DateTime.Parse(PlayerPrefs.GetString(DoMobVideoAvailableDate));
                // Compared against server time, using the date from the last reward reply or,
                // before any reply, the first-run seed.
                return (nextAvailableDate <= Env.serverTime.ApproximatelyUtcNow);
            }
            private set { }
        }

        public bool IsEnabled()
        {
            return _doMobVideoEnabled;
        }

        public void Open()
        {
            if (!_doMobVideoEnabled)
                return;

            // Levels are saved before muting so that OnOfferwallClosed can restore them.
            _volumeMusic = Zenmetor.SoundManager.SoundManager.Instance.VolumeMusic;
            _volumeSounds = Zenmetor.SoundManager.SoundManager.Instance.VolumeSounds;

            Zenmetor.SoundManager.SoundManager.Instance.VolumeMusic = 0f;
            Zenmetor.SoundManager.SoundManager.Instance.VolumeSounds = 0f;
            
            offerEnabled = true;
            DialogWait.ShowModal();
            Zenmetor.DoMobVideo.PresentVideoWall();
        }

        public override void StartUp()
        {
            base.StartUp();

            offerEnabled = false;
            _doMobVideoEnabled = RefUtils.GetBool(Env.play.reference, "do_mob_video_enabled");

            if (!_doMobVideoEnabled)
                return;

            if (PlayerPrefs.GetString(DoMobVideoAvailableDate) == "")
            {
                // Seeding with the current server time makes the first video available at once.
                System.DateTime firstDate = Env.serverTime.ApproximatelyUtcNow;
                PlayerPrefs.SetString(DoMobVideoAvailableDate, firstDate.ToString());
            }

            // The reward amount is parsed from config as an unsigned integer and handed to the
            // plugin.
            Zenmetor.DoMobVideo.Init(Env.ids.DoMobVideoPublisherId, 
                uint.Parse(((IReference)Env.play.reference).Get<CommonRef>(DoMobVideosReward).value));
            Zenmetor.DoMobVideo.onReward += OnReward;
            Zenmetor.DoMobVideo.videoWallDidClosed += OnOfferwallClosed;
            Zenmetor.DoMobVideo.videoWallDidFailToLoad += OnFailToLoad;
        }

        /// <summary>
        /// Closing restores sound and hides the wait dialog; OnOfferwallClosed also runs
        /// VideoFinishedAction, once.
        /// </summary>
        private void OnFailToLoad()
        {
            OnOfferwallClosed();
        }

        private void OnOfferwallClosed()
        {
            DialogWait.HideModal();
            Env.videoAds.CheckCurrency();
            Env.playhaven.OfferwallClosed();

            Zenmetor.SoundManager.SoundManager.Instance.VolumeMusic = _volumeMusic;
            Zenmetor.SoundManager.SoundManager.Instance.VolumeSounds = _volumeSounds;

            offerEnabled = false;
            if (VideoFinishedAction != null)
                VideoFinishedAction();
        }

        private void OnReward(uint reward)
        {
            // The grant goes through the server; hard currency is added only after a successful
            // reply, when the dialog's callback runs.
            Env.cgs.SendCmd_giveDoMobReward(new Cmd_giveDoMobReward.Request.Parameters(),
                delegate(Cmd_giveDoMobReward.Response resp)
                {
                    if (resp.result)
                    {
                        HardCurrencyDialog.Create((int)reward, delegate
                            {
                                Env.play.rules.AddCurrency((int)reward, Zenmetor.ContractKiller3.Model.CountableItemType.hc, EventSource.CVA, true);
                            });
                    }
                    // Stored whether or not the grant succeeded, so IsVideosAvailable stays false
                    // until the reply's Unix timestamp is reached.
                    System.DateTime nextAvailableDate = Utils.UnixTimeStampToDateTime(resp.nextVideoTimestamp);
                    PlayerPrefs.SetString(DoMobVideoAvailableDate, nextAvailableDate.ToString());
                });

            // Runs as soon as the command is sent, before the server replies.
            if (VideoFinishedAction != null)
                VideoFinishedAction();
        }

        public System.Action VideoFinishedAction;
    }
}
