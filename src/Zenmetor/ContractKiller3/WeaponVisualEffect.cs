/*
 * Contract for attachable weapon effects. BindTo parents the effect and zeroes its local position
 * and rotation so it sits exactly on the mount, leaving scale unchanged.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class WeaponVisualEffect : MonoBehaviour
    {
        public abstract void Play();
        public abstract void Stop();
        public abstract void SetVisible(bool visible);

        public virtual void BindTo(Transform parent)
        {
            this.transform.parent = parent;
            this.transform.localPosition = Vector3.zero;
            this.transform.localRotation = Quaternion.identity;
        }
    }
}
