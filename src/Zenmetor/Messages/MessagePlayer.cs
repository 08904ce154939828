/*
 * Broadcasts player events (so far only a death) by having the base Message's SendAll reach each
 * subscriber through this class's ISubscriber.
 */
using Zenmetor.ContractKiller3;

namespace Zenmetor.Messages
{
	public class MessagePlayer : Message
	{
		public enum Type
		{
			Died
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayer(Type messageType);
		}

		public void Send(Type messageType)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnPlayer(messageType); });
		}
	}
}
