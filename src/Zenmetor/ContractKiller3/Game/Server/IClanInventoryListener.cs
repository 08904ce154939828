/*
 * Receives notice that a clan item was added, with its id, amount and source.
 */
namespace Zenmetor.ContractKiller3.Game.Server{
    public interface IClanInventoryListener{
        void OnClanItemAdded(string id, long amount, EventSource eventSource);
    }
}
