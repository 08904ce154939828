/*
 * Base for the clickable nodes of a tree screen. Each node keeps a state that activates one of the
 * Locked, Available or Earned objects, plus a selection flag shown by the Selection object. Init
 * binds the node to its parent screen and reference and resets it to unselected and locked. It
 * also starts a frame countdown, and Update marks the node initialized once that countdown runs
 * out. Clicks reach the parent only after that point, while press and release are forwarded at any
 * time.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public abstract class TreeNodePlate : UIElement {
        private const int FRAMES_BEFORE_INIT_IN_TUTORIAL = 5;
        // how many frames to wait before init plate (to let tutorial overlay be shown first)

        public GameObject Selection;
        public GameObject Locked;
        public GameObject Available;
        public GameObject Earned;

        private int _framesBeforeInit;
        private bool _initialized;

        protected TreeNodeRef _ref;
        private TreeNodesScreen _parent;
        private string _testName;

        public TreeNodePlateState State { get; protected set; }
        public bool Selected { get; protected set; }
        public TreeNodeRef Ref { get { return _ref; } }

        public virtual void SetSelection(bool selected) {
            Selected = selected;
            Selection.SetActive(Selected);
        }

        public virtual void SetState(TreeNodePlateState state) {
            State = state;
            Locked.SetActive(State == TreeNodePlateState.LOCKED);
            Available.SetActive(State == TreeNodePlateState.AVAILABLE);
            Earned.SetActive(State == TreeNodePlateState.EARNED);
        }

        public virtual void Init(TreeNodesScreen parent, TreeNodeRef nodeRef) {
            _parent = parent;
            _ref = nodeRef;

            // These calls go through the virtual overrides, so subclasses must have whatever those
            // overrides read ready before calling base.Init.
            SetSelection(false);
	        SetState(TreeNodePlateState.LOCKED);
            _initialized = false;
            _framesBeforeInit = 0;
            if (TutorialProps.InProgress)
                _framesBeforeInit = FRAMES_BEFORE_INIT_IN_TUTORIAL;
        }

        protected virtual string GetName(TreeNodeRef nodeRef) {
            // Takes the last two characters of the id; "node_12" gives "12".
            return nodeRef.id.Substring(nodeRef.id.Length - 2);
        }

        protected virtual void Update ()
	    {
            // Outside the tutorial the counter starts at 0, so the first Update takes it to -1 and
            // initializes. In the tutorial it starts at 5 and initializes on the fifth Update.
            if (!_initialized && --_framesBeforeInit <= 0) {
                _initialized = true;
            }
        }

        public virtual void PlayEarnedAnimation() {}

        public virtual void PlayUnlockedAnimation() {}

        public virtual void OnPlateClicked() {
	        if (_initialized) {
                _parent.OnPlateClicked(this);
            }
        }

        public virtual void OnPlatePress() {
            _parent.OnPlatePressed(this, true);
        }

        public virtual void OnPlateRelease() {
            _parent.OnPlatePressed(this, false);
        }
    }
}
