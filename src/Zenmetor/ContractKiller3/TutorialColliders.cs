/*
 * Lets tutorial steps disable colliders and later put them back. Disable records each collider
 * with its enabled flag, switches it off, and returns the records as an opaque token. Restore
 * takes that token and reapplies the flags. Nested snapshots must be restored in reverse order,
 * since a second Disable records every collider as off.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public static class TutorialColliders
    {
        public struct Record
        {
            public Collider _collider;
            public bool _enabled;
        }

        public static object Disable(GameObject parentObject)
        {
            return DisableObjects(CollidersUnder(parentObject));
        }

        public static object Disable()
        {
            return DisableObjects(AllColliders());
        }

        public static void Restore(object recordsObject)
        {
            // The token must be one returned by Disable; anything else fails the cast to null.
            List<Record> records = recordsObject as List<Record>;

            foreach (Record record in records)
            {
                // Skips colliders destroyed since the snapshot was taken.
                if (record._collider != null)
                    record._collider.enabled = record._enabled;
            }
        }

        private static IEnumerable<Collider> AllColliders()
        {
            // FindObjectsOfType returns only components on active objects, so colliders on
            // inactive objects are neither disabled nor restored.
            Object[] colliderObjects = GameObject.FindObjectsOfType(typeof(Collider));

            foreach (Object colliderObject in colliderObjects)
            {
                Collider collider = colliderObject as Collider;
                // Colliders on objects that carry a CheatsElement stay enabled.
                if (collider.GetComponent<CheatsElement>() != null)
                {
                    continue;
                }

                yield return collider;
            }
        }

        private static IEnumerable<Collider> CollidersUnder(GameObject gameObject)
        {
            return gameObject.GetComponentsInChildren<Collider>();
        }

        private static object DisableObjects(IEnumerable<Collider> colliders)
        {
            List<Record> records = new List<Record>();

            foreach (Collider collider in colliders)
            {
                records.Add(new Record { _collider = collider, _enabled = collider.enabled });
                collider.enabled = false;
            }

            return records;
        }
    }
}
