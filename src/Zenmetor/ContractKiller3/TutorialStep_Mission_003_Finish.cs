namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Leaves the third scripted mission when it is over.
	/// </summary>
	public class TutorialStep_Mission_003_Finish : TutorialStep_MissionFinish
	{
	}
}
