using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// On the weapon's upgrades: select the tutorial's weapon upgrade.
	/// </summary>
	public class TutorialStep_TapWeaponStat : TutorialStep_TapUpgrade
	{
		protected override string UpgradeId
		{
			get { return PlayRulesTutorial.GetWeaponUpgrade(Env.play.reference); }
		}
	}
}
