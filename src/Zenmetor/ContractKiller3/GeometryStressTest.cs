/*
 * Spawns copies of TestObject as children of this transform, laid out in a grid starting at its
 * position.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class GeometryStressTest : MonoBehaviour
    {
        public GameObject TestObject;
        public int ColumnsCount;
        public float Gap;

        public void Prepare(int objectsCount)
        {
            var pos = Vector3.zero;
            int counter = 0;
            for (int i = 0; i < objectsCount; i++)
            {
                SpawnTestObject(transform.position + pos);
                // Objects advance along +Z by Gap. After ColumnsCount of them, a new column starts
                // one Gap further along +X at Z 0. Example: ColumnsCount 3 and Gap 2 give offsets
                // (0,0,0), (0,0,2), (0,0,4), (2,0,0), (2,0,2). A ColumnsCount of 1 or less puts
                // every object in its own column.
                pos += new Vector3(0, 0, Gap);

                if (++counter >= ColumnsCount)
                {
                    counter = 0;
                    pos = new Vector3(pos.x + Gap, 0, 0);
                }
            }
        }

        void Awake() { }
        void Start() { }
        void Update() { }

        void SpawnTestObject(Vector3 pos)
        {
            // Every copy gets the same fixed 270° rotation about X. Parenting it means destroying
            // this object also removes the copies.
            var obj = Instantiate(TestObject, pos, Quaternion.Euler(270, 0, 0)) as GameObject;
            obj.transform.parent = transform;
        }
    }
}
