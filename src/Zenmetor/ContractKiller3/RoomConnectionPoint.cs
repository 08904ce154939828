using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Marks an enter or exit spot where rooms are joined and doors are placed.
    /// </summary>
    public class RoomConnectionPoint : MonoBehaviour
    {
        public enum PointType
        {
            Enter,
            Exit
        }

        public PointType Type;
    }
}
