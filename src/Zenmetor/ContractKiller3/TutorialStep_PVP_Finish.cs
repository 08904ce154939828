namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Back on the landing screen after the tutorial's PvP match.
	/// </summary>
	public class TutorialStep_PVP_Finish : TutorialStep_LandingScreen
	{
	}
}
