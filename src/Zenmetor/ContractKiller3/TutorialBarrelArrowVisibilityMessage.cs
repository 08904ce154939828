/*
 * Carries a visibility flag for the tutorial barrel arrow to subscribers, which receive it through
 * TutorialBarrelArrowVisibilityChanged.
 */
namespace Zenmetor.ContractKiller3
{
	public class TutorialBarrelArrowVisibilityMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void TutorialBarrelArrowVisibilityChanged(bool visible);
		}

		public void Send(bool visible)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).TutorialBarrelArrowVisibilityChanged(visible); });
		}
	}
}
