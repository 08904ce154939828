/*
 * Points the required UIRect's anchors at one transform: either the serialized target or, with
 * setTargetToParent, this object's parent. The anchors can be set on all sides or on just one
 * axis. Changing the target or the axis set through the properties reapplies the anchors at once.
 * OnEnable and Start each start a coroutine that reapplies them immediately and on each of the
 * next 10 frames.
 */
using UnityEngine;
using System.Collections;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(UIRect))]
    public class SetAnchorsTarget : MonoBehaviour
    {
        public bool setTargetToParent = false;
        
        [SerializeField]
        private Transform _anchorsTarget;
        [SerializeField]
        private AnchorsSet _anchorsSet;

        private UIRect _rect;
        private Transform _tr;

        /// <summary>
        /// Chooses which anchors UpdateAnchors retargets: ALL sets left, right, top and bottom;
        /// HORIZONTAL only left and right; VERTICAL only top and bottom.
        /// </summary>
        public enum AnchorsSet
        {
            ALL,
            HORIZONTAL,
            VERTICAL,
        }

        #region Interface

        public AnchorsSet anchorsSet
        {
            get { return _anchorsSet; }
            set
            {
                if (_anchorsSet != value)
                {
                    _anchorsSet = value;
                    UpdateAnchors();
                }
            }
        }

        public Transform anchorsTarget
        {
            get
            {
                // setTargetToParent overrides the serialized target, so a value assigned through
                // the setter is not used while the flag is true.
                return setTargetToParent ? _tr.parent : _anchorsTarget;
            }
            set
            {
                if (_anchorsTarget != value)
                {
                    _anchorsTarget = value;
                    UpdateAnchors();
                }
            }
        }

        #endregion

        #region MonoBehaviour

        private void Awake()
        {
            _rect = GetComponent<UIRect>();
            _tr = transform;
        }

        void OnEnable()
        {
            InitiateUpdateAnchors();
        }

        void Start()
        {
            InitiateUpdateAnchors();
        }

        #endregion

        #region Update Logic

        private IEnumerator UpdateAnchorsCoroutine()
        {
            UpdateAnchors();
            // Together with the first call this reapplies the anchors 11 times, once per frame.
            for (var i = 0; i < 10; ++i)
            {
                yield return null;
                UpdateAnchors();
            }
        }

        private void InitiateUpdateAnchors()
        {
            StopCoroutine("UpdateAnchorsCoroutine");
            StartCoroutine(UpdateAnchorsCoroutine());
        }

        private void UpdateAnchors()
        {
            if (anchorsSet == AnchorsSet.ALL || anchorsSet == AnchorsSet.HORIZONTAL)
            {
                _rect.leftAnchor.target = anchorsTarget;
                _rect.rightAnchor.target = anchorsTarget;
            }
            if (anchorsSet == AnchorsSet.ALL || anchorsSet == AnchorsSet.VERTICAL)
            {
                _rect.topAnchor.target = anchorsTarget;
                _rect.bottomAnchor.target = anchorsTarget;
            }

            _rect.UpdateAnchors();
            _rect.ResetAnchors();
        }

        #endregion
    }
}
