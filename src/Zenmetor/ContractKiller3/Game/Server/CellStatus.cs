/*
 * Lists the states a cell can be in: idle, available, fighting, open, won or lost.
 */
namespace Zenmetor.ContractKiller3.Game.Server{
    public enum CellStatus
    {
        Idle,
        Available,
        Fight,
        Win,
        Lose,
        Open,
        Won
    }
}
