using System.Collections.Generic;
using zenmetor.CGS.Internal.Network;

namespace zenmetor.Gluon.Internal
{
	/// <summary>
	/// The client's requests that belong to no log-in flow.
	/// </summary>
	public static class GluonInternal
	{
		/// <summary>
		/// Registers the device's push token, with tags, for the player of loginId. The client completes the
		/// request (unsent without a connection) and onResponse gets it.
		/// </summary>
		public static void RegisterPushNotificationToken(string loginId, string pushNotificationToken, List<string> tags,
			RegisterPushNotificationTokenMessage.OnResponse onResponse, float? timeoutInSeconds)
		{
			GluonClient.Instance.Send(new RegisterPushNotificationTokenMessage(), message =>
			{
				if (onResponse != null)
				{
					onResponse(message);
				}
			});
		}
	}
}
