/*
 * Sorts loading hints by mission distance: any, assault or sniper.
 */
namespace Zenmetor.ContractKiller3.Model{
	public enum LoadingHintMissionDistanceType{
		Any,
		Assault,
		Sniper
	}
}
