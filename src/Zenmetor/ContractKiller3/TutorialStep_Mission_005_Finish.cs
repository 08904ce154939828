namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Leaves the fifth scripted mission when it is over.
	/// </summary>
	public class TutorialStep_Mission_005_Finish : TutorialStep_MissionFinish
	{
	}
}
