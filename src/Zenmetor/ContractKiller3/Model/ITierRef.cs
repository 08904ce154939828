/*
 * Exposes a float tier, so a tier need not be a whole number.
 */
namespace Zenmetor.ContractKiller3.Model {
    public interface ITierRef {
        float tier { get; set; }
    }
}
