using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Pools trail instances per prefab. An inactive instance counts as free.
    /// </summary>
    [AddComponentMenu("CK3/Effects/Bullet Trail Manager")]
    public class BulletTrailManager : MonoBehaviour
    {

        private Dictionary<GameObject, List<BulletTrail>> _trails;

        private static BulletTrailManager _instance;

        /// <summary>
        /// Lazily creates the manager. AddComponent runs Awake at once, so _trails is ready before
        /// first use.
        /// </summary>
        public static BulletTrailManager instance

        {

            get
            {

                if (_instance == null)
                {

                    _instance = new GameObject("BulletTrailManager").AddComponent<BulletTrailManager>();

                }

                return _instance;
            }

        }

        //this method is used for getting free Bullet Trail object. After this the trail will be considered used until
        // it is hidden. Hide happens automatically when the trail time ends. Also, the existent BulletTrail can be hided
        // by calling hide method on it.
        public BulletTrail GetBulletTrail(GameObject prefab)
        {

            BulletTrail res = null;

            List<BulletTrail> trailsList;

            // The prefab object is the pool key, so each prefab gets its own list.
            if (!_trails.TryGetValue(prefab, out trailsList))
            {

                res = ((GameObject)Instantiate(prefab)).GetComponent<BulletTrail>();
                _trails.Add(prefab, new List<BulletTrail>() { res });

            }

            else
            {

                // Free means inactive. The caller must activate it through Blink or Show.
                res = trailsList.Find(tr => !tr.gameObject.activeSelf);

                if (res == null)
                {

                    // A new instance is only added when every pooled one is active.
                    res = ((GameObject)Instantiate(prefab)).GetComponent<BulletTrail>();
                    trailsList.Add(res);
                    _trails[prefab] = trailsList;

                }

            }

            return res;

        }

        // Use this for initialization
        private void Awake()
        {

            _trails = new Dictionary<GameObject, List<BulletTrail>>();
            _instance = this;

        }

        // Update is called once per frame
        private void Update()
        {

            if (_trails == null || _trails.Count == 0)

                return;

            foreach (var list in _trails.Values)
            {

                foreach (var tr in list)
                {

                    // Inactive trails are not updated, so they don't fade while hidden.
                    if (tr.gameObject.activeSelf)

                        tr.DoUpdate();

                }

            }

        }

        private void OnDestroy()
        {

            _trails = null;
            // Clearing the static lets the next access create a fresh manager.
            _instance = null;

        }

    }

}
