/*
 * Exposes an entry's type as a free-form string.
 */
namespace Zenmetor.ContractKiller3.Model{
    public interface ITypeRef{
        string type { get; set; }
    }
}
