/*
 * Lets an entry be refreshed through Refresh.
 */
namespace Zenmetor.ContractKiller3.Model{
    public interface IOverridableRef{
        void Refresh();
    }
}
