namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Leaves the fourth scripted mission when it is over.
	/// </summary>
	public class TutorialStep_Mission_004_Finish : TutorialStep_MissionFinish
	{
	}
}
