/*
 * Send captures one of eight Type inputs and a pressed flag, so press and release of one input
 * share this message; SendAll's callback passes both to OnInput on the subscriber cast to
 * ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageInput : Message
	{
		public enum Type
		{
			Fire,
			Reload,
			Left,
			Forward,
			Right,
			Crouch,
			Pause,
			Exit
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnInput(Type inputType, bool pressed);
		}

		public void Send(Type inputType, bool pressed)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnInput(inputType, pressed); });
		}
	}
}
