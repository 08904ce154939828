/*
 * Reports what damage did: it was ignored, it damaged the target, or it destroyed it.
 */
namespace Zenmetor.ContractKiller3.Model{
	public enum DamageResult{
       Ignored,
       Damaged,
       Destructed
    }
}
