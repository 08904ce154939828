namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Leaves the second scripted mission when it is over.
	/// </summary>
	public class TutorialStep_Mission_002_Finish : TutorialStep_MissionFinish
	{
	}
}
