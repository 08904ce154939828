/*
 * Broadcasts a changed accuracy data set: Send passes it to OnAccuracyDataSetChanged of each
 * subscriber still subscribed when reached.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageAccuracyDataSetChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAccuracyDataSetChanged(AccuracyDataSet data);
		}

		public void Send(AccuracyDataSet data)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnAccuracyDataSetChanged(data); });
		}
	}
}
