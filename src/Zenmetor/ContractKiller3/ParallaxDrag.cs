/*
 * Gives a parallax effect by setting this transform's local position to a scaled copy of another
 * transform's local position in LateUpdate. The work runs only on frames where the owner's local
 * position differs from the last one seen.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class ParallaxDrag: MonoBehaviour {
        public Transform OffsetOwner = null;
        public float Ratio;

        private Vector3 _offset = Vector3.zero;

        void LateUpdate() {
            if (OffsetOwner.transform.localPosition != _offset) {
                _offset = OffsetOwner.transform.localPosition;
                float ratio = Ratio;
                // A child already inherits the owner's offset, so subtracting 1 keeps the net
                // movement at Ratio times the offset; for example, Ratio 0.5 gives a local
                // position of -0.5 times the offset.
                if (transform.IsChildOf(OffsetOwner.transform)) {
                    ratio -= 1f;
                }

                Vector3 t = transform.localPosition;
                t = OffsetOwner.localPosition * ratio;
                transform.localPosition = t;
            }
        }
    }
}
