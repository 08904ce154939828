/*
 * One message carries six game events, told apart only by the Type value; Send captures that value
 * and SendAll's callback passes it to OnGame on the subscriber cast to ISubscriber, so a handler
 * tells the events apart by it.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageGame : Message
	{
		public enum Type
		{
			GameplayStarted,
			GameplayFinished,
			LevelFinished,
			LevelUpDialogOpened,
			LevelUpDialogClosed,
			ResultDialogClosed
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnGame(Type messageType);
		}

		public void Send(Type messageType)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnGame(messageType); });
		}
	}
}
