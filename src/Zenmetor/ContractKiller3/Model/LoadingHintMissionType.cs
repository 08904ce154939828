/*
 * Sorts loading hints by mission type: any, PvE or PvP.
 */
namespace Zenmetor.ContractKiller3.Model{
	public enum LoadingHintMissionType{
		Any,
		PVE,
		PVP
	}
}
