/*
 * Exposes a settable float star value.
 */
namespace Zenmetor.ContractKiller3.Model{
    public interface IStarsRef{
        float stars { get; set; }
    }
}
