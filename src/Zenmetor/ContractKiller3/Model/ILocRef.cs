/*
 * Exposes a settable lid string for entries that have one.
 */
namespace Zenmetor.ContractKiller3.Model{
    public interface ILocRef{
        string lid{ get; set; }
    }
}
