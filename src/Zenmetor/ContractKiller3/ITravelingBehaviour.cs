using System;

namespace Zenmetor.ContractKiller3{
    /// <summary>
    /// Travels behaviour interface.
    /// </summary>
    public interface ITravelingBehaviour : INodePlacingBehaviour{
        /// <summary>
        /// Occurs when travel is finished.
        /// </summary>
        event Action<UnitNode> travelFinishedEvent;

        /// <summary>
        /// Moves to node.
        /// </summary>
        /// <param name="targetNode">Target node.</param>
        /// <param name="speed">Speed.</param>
        void MoveToNode(UnitNode targetNode, float speed);
    }
}
