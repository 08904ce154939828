/*
 * States of a tree node plate, where Active is an alias with AVAILABLE's value.
 */
namespace Zenmetor.ContractKiller3{
    public enum TreeNodePlateState{
        LOCKED,
        AVAILABLE,
        EARNED,
        TOO_FAR,
        Active = AVAILABLE
    }
}
