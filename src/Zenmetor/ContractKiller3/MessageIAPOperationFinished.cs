namespace Zenmetor.ContractKiller3
{
	public class MessageIAPOperationFinished : Message
	{
		public enum State
		{
			// No state is named by the callers yet; only the default value is told apart.
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnIAPOperationFinished(string productId, State state);
		}

		public void Send(string productId, State state)
		{
			// Each subscriber must implement ISubscriber, or the call throws.
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnIAPOperationFinished(productId, state); });
		}
	}
}
