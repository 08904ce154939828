namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Marks a step that TutorialStepsList.Next passes over: it runs only when the tutorial seeks
	/// it (a cheat, or continuing from a state saved at that step).
	/// </summary>
	public interface ITutorialStepSeekOnly
	{
	}
}
