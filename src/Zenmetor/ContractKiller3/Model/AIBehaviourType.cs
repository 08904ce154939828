/*
 * Names the AI behaviour kinds: normal, sniper, rocketeer, juggernaut and guard.
 */
namespace Zenmetor.ContractKiller3.Model{
	public enum AIBehaviourType{
		normal,
		sniper,
		rocketeer,
		juggernaut,
		guard
	}
}
