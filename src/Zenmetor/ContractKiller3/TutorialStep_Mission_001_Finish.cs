namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Leaves the first scripted mission when it is over.
	/// </summary>
	public class TutorialStep_Mission_001_Finish : TutorialStep_MissionFinish
	{
	}
}
