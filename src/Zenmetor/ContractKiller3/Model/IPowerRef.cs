/*
 * Exposes a settable power value as a long.
 */
namespace Zenmetor.ContractKiller3.Model{
    public interface IPowerRef{
        long power { get; set; }
    }
}
