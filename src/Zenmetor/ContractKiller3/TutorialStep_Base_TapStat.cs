using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// On the base's upgrades: select the tutorial's base upgrade.
	/// </summary>
	public class TutorialStep_Base_TapStat : TutorialStep_TapUpgrade
	{
		protected override string UpgradeId
		{
			get { return PlayRulesTutorial.GetBaseUpgrade(Env.play.reference); }
		}
	}
}
