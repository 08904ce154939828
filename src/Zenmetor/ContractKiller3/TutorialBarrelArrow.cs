/*
 * Shows or hides an arrow under this object in response to the barrel arrow visibility message,
 * subscribing on Start and unsubscribing on destroy.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TutorialBarrelArrow : MonoBehaviour, TutorialBarrelArrowVisibilityMessage.ISubscriber
    {
        public GameObject ArrowPrefab;

        private GameObject _arrow;

        private void Start()
        {
            GameMessenger.Get<TutorialBarrelArrowVisibilityMessage>().Subscribe(this);
        }

        private void OnDestroy()
        {
            GameMessenger.Get<TutorialBarrelArrowVisibilityMessage>().Unsubscribe(this);
        }

        public void TutorialBarrelArrowVisibilityChanged(bool visible)
        {
            // The arrow is created on the first message, even a hide, and reused after that.
            if (_arrow == null)
                _arrow = LoadAndAttach(ArrowPrefab, transform);

            _arrow.SetActive(visible);
        }

        private static GameObject LoadAndAttach(GameObject prefab, Transform parentTransform)
        {
            GameObject arrow = Instantiate(prefab) as GameObject;
            arrow.transform.parent = parentTransform;
            // Setting local zero after parenting puts the arrow at this object's position.
            arrow.transform.localPosition = Vector3.zero;

            return arrow;
        }
    }
}
