/*
 * Exposes a settable float damage value.
 */
namespace Zenmetor.ContractKiller3.Model{
    public interface IBaseDamageRef{
        float damage_value { get; set; }
    }
}
