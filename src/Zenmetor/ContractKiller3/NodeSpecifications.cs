/*
 * Predicates over UnitNode used to pick nodes from a room's node set. NodePlayerTypeSpecification
 * matches a PlayerNode by its NodeType, NodePlayerTypeObjectiveSpecification also requires the
 * Objective type and a given objective kind, and And joins any two predicates into one that needs
 * both.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class NodeAndSpecification : NodeCompositeSpecification
    {
        INodeSpecification _spec1;
        INodeSpecification _spec2;

        public NodeAndSpecification(INodeSpecification spec1, INodeSpecification spec2)
        {
            _spec1 = spec1;
            _spec2 = spec2;
        }

        public override bool IsSatisfied(UnitNode node)
        {
            // Uses the short-circuit &&, so _spec2 is not evaluated when _spec1 already fails.
            return (_spec1.IsSatisfied(node) && _spec2.IsSatisfied(node));
        }
    }

    public abstract class NodeCompositeSpecification : INodeSpecification
    {
        public abstract bool IsSatisfied(UnitNode node);

        public NodeCompositeSpecification And(INodeSpecification other)
        {
            // Returns a new composite each call and leaves this instance unchanged, so calls
            // chain, e.g. a.And(b).And(c).
            return new NodeAndSpecification(this, other);
        }
    }

    public class NodePlayerTypeObjectiveSpecification : NodePlayerTypeSpecification
    {
        PlayerNode.ObjectiveType _playerNodeObjectiveType;

        public NodePlayerTypeObjectiveSpecification(PlayerNode.ObjectiveType playerNodeObjectiveType)
            : base(PlayerNode.NodeType.Objective)
        {
            _playerNodeObjectiveType = playerNodeObjectiveType;
        }

        public override bool IsSatisfied(UnitNode node)
        {
            // The base check fails on non-PlayerNode input, so the cast below only ever sees a
            // PlayerNode of type Objective.
            if (base.IsSatisfied(node) == false)
                return false;

            return ((PlayerNode)node).NodeObjectiveType == _playerNodeObjectiveType;
        }
    }

    public class NodePlayerTypeSpecification : NodeCompositeSpecification
    {
        PlayerNode.NodeType _playerNodeType;

        public NodePlayerTypeSpecification(PlayerNode.NodeType playerNodeType)
        {
            _playerNodeType = playerNodeType;
        }

        public override bool IsSatisfied(UnitNode node)
        {
            // A node that is not a PlayerNode, including null, is rejected rather than throwing.
            PlayerNode n = node as PlayerNode;
            if (n == null)
                return false;

            return n.Type == _playerNodeType;
        }
    }
}
