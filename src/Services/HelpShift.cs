/*
 * Wraps a help-desk SDK as a game service: StartUp initializes it with keys from Env.ids, sets the
 * player id as user identifier and routes unread-notification counts to the
 * onNotificationsChangeCount delegate. The other public methods forward straight to the SDK.
 */
using System;
using Zenmetor;

namespace Services
{
	public class HelpShift : Service
	{
		private float _timer;
		private int _lastNotificationsCount;

		public Action<int> onNotificationsChangeCount;



        #region Service methods

		public override void StartUp()
		{
			base.StartUp();
			
			Zenmetor.HelpShift.Init(Env.ids.helpShiftApiKey, Env.ids.helpShiftDomainName, Env.ids.helpShiftAppId);
            Zenmetor.HelpShift.SetUserIdentifier(zenmetor.Gluon.Gluon.Instance.playerInfo.playerId);
			// Plain assignment, so it replaces any handler previously set on this SDK callback.
			Zenmetor.HelpShift.onNotificationCountReceived = NotificationsAsyncCount;
		}

        #endregion

        #region Public 

        public void Launch()
        {
            Zenmetor.HelpShift.Launch();
        }

        public int NotificationsCount
        {
            get
            {
                return Zenmetor.HelpShift.NotificationCount;
            }
        }

		#endregion


		#region Private methods

        private void NotificationsAsyncCount(int count)
        {
            LangUtils.InvokeEvent<int>(onNotificationsChangeCount, count);
        }

		#endregion

		public void TrackRevenueInUSD(double usd)
		{
			Zenmetor.HelpShift.TrackRevenueInUSD(usd);
		}

        public void PauseDisplayNotifications()
        {
            // Passing true pauses in-app notification display; ResumeDisplayNotifications passes
            // false to undo it.
            Zenmetor.HelpShift.PauseDispayOfInAppNotification(true);
        }
        
        public void ResumeDisplayNotifications()
        {
            Zenmetor.HelpShift.PauseDispayOfInAppNotification(false);
        }
    }

}
