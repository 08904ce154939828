/*
 * Exposes a settable pack_id string.
 */
namespace Zenmetor.ContractKiller3.Model{
    public interface IPackRef{
        string pack_id { get; set; }
    }
}
