/*
 * A tab with two child objects, exactly one of them active. The selected property reads the
 * Selected object's own active flag. Awake starts the tab deselected.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class TwoStatesTab : MonoBehaviour
    {
        public GameObject Selected;
        public GameObject Unselected;

        public bool selected { get { return Selected.activeSelf; } }

        public void Select() {
            SetSelected(true);
        }

        public void Deselect() {
            SetSelected(false);
        }

        public void SetSelected(bool selected) {
            Selected.SetActive(selected);
            Unselected.SetActive(!selected);
        }

        void Awake() {
            SetSelected(false);
        }
    }


}
