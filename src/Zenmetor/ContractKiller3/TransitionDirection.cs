/*
 * Gives a transition's direction, forward or backward.
 */
namespace Zenmetor.ContractKiller3{
    public enum TransitionDirection{
        Forward,
        Backward
    }
}
