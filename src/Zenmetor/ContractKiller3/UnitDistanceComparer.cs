using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class UnitDistanceComparer : IComparer<Unit>
    {
        private Vector3 _basePosition;

        public UnitDistanceComparer(Vector3 basePosition)
        {
            _basePosition = basePosition;
        }

        public int Compare(Unit x, Unit y)
        {
            // Compare returns 1 when x is closer and 0 for equal distances, so sorting puts the farthest
            // units first.
            if ((x.transform.position - _basePosition).sqrMagnitude < (y.transform.position - _basePosition).sqrMagnitude)
                return 1;

            if ((x.transform.position - _basePosition).sqrMagnitude > (y.transform.position - _basePosition).sqrMagnitude)
                return -1;

            return 0;
        }
    }
}
