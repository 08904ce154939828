namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Buy the selected weapon upgrade (bought for the player by the next saved step).
	/// </summary>
	public class TutorialStep_WaitForUpgradeBuy : TutorialStep_UpgradeBuy
	{
	}
}
