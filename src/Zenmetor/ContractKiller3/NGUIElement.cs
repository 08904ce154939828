/*
 * On deactivation, moves this object and its children onto the layer of the UIElementManager
 * instance's object.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class NGUIElement : UIElement
    {
        protected override void OnDeactivate()
        {
            base.OnDeactivate();

            int layer = UIElementManager.instance.gameObject.layer;
            gameObject.layer = layer;
            NGUITools.SetChildLayer(this.cachedTransform, layer);
        }
    }
}
