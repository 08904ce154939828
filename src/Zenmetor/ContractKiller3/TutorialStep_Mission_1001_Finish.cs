namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Leaves the first next-chapter scripted mission when it is over.
	/// </summary>
	public class TutorialStep_Mission_1001_Finish : TutorialStep_MissionFinish
	{
	}
}
