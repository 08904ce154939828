using zenmetor.Gluon;

namespace zenmetor.CGS.Internal.Network
{
	/// <summary>
	/// Registers the device's push notification token for the player on the server (GluonInternal).
	/// </summary>
	public class RegisterPushNotificationTokenMessage : GluonMessage
	{
		public delegate void OnResponse(RegisterPushNotificationTokenMessage message);
	}
}
