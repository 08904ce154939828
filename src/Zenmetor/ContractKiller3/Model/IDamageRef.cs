/*
 * Adds a stun flag to the base damage value.
 */
namespace Zenmetor.ContractKiller3.Model{
	public interface IDamageRef:IBaseDamageRef{
        bool is_stun { get; set; }
	}
}
