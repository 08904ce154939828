/*
 * Declares numbered tickets that a pool hands out by priority, with a separate check call; a
 * holder gives a ticket back through Return.
 */
namespace Zenmetor.ContractKiller3.AI{
    public interface ITicket{
        int number{ get; }
        void Return();
    }

    public interface ITicketPool{
        ITicket GetTicket(float priority01);
        bool CheckTicket(float priority01);
    }
}
