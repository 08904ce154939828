namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Buy the selected base upgrade (bought for the player by the next saved step).
	/// </summary>
	public class TutorialStep_Base_WaitForUpgradeBuy : TutorialStep_UpgradeBuy
	{
	}
}
