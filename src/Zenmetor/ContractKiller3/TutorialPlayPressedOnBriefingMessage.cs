namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Sent by the briefing side panel when Play is pressed for a mission that the tutorial starts
	/// itself (TutorialProps.MissionStartedByTutorial).
	/// </summary>
	public class TutorialPlayPressedOnBriefingMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnTutorialPlayPressedOnBriefing();
		}

		public void Send()
		{
			// Each subscriber must implement ISubscriber, or the call throws.
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnTutorialPlayPressedOnBriefing(); });
		}
	}
}
