/*
 * Keeps a preview marker pinned to a map entrance by pointing its FollowTransform at the entrance
 * as seen through the preview camera, and resets the follower when the marker is deactivated.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
    [RequireComponent(typeof(FollowTransform))]
    public class MapPreviewEntranceMarker : NGUIElement
    {
        private FollowTransform _follow;

        public void Init(Transform entranceTransform, Camera mapPreviewCamera)
        {
            // Fetched on the first Init; RequireComponent ensures the component is present.
            if (_follow == null)
            {
                _follow = gameObject.GetComponent<FollowTransform>();
            }

            _follow.target = entranceTransform;
            _follow.targetCamera = mapPreviewCamera;
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            if (_follow != null)
            {
                _follow.Reset();
            }
        }

    }
}
