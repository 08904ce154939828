using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3{
    /// <summary>
    /// Node set selector interface.
    /// </summary>
    public interface INodeSetSelector{
        /// <summary>
        /// Selects a room node set.
        /// </summary>
        /// <returns>The node set.</returns>
        UnitNodesSet SelectNodeSet(GameObject room);

        /// <summary>
        /// Sets the last room node set.
        /// </summary>
        /// <param name="set">Set.</param>
        void SetLastRoomNodeSet(UnitNodesSet set);

        /// <summary>
        /// Gets the all active set groups.
        /// </summary>
        /// <returns>The all active set groups.</returns>
        List<NodeSetsGroup> GetAllActiveSetGroups();
    }
}
