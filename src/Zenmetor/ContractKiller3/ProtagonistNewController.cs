/*
 * Drives the protagonist's Animator through the integer "action" parameter. A left mouse click
 * sets it to 1, and it goes back to 0 while layer 0 is in the transition named "action_finish".
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ProtagonistNewController : MonoBehaviour
    {
        public GameObject Protagonist;

        private Animator _animator;
        private static int ACTION_PARAM_ID = Animator.StringToHash("action");
        private static int TRANSITION_ACTION_FINISH_ID = Animator.StringToHash("action_finish");

        private int _action;
        /// <summary>
        /// The setter pushes every value to the animator, which keeps the field and the parameter
        /// in step. _animator must be set before the first assignment, which Awake does.
        /// </summary>
        private int Action
        {
            get { return _action; }
            set 
            { 
                _action = value; 
                _animator.SetInteger(ACTION_PARAM_ID, _action); 
            }
        }

        void Awake()
        {
            _animator = Protagonist.GetComponent<Animator>();
            Action = 0;
        }

        void Start()
        {
        }

        void Update()
        {
            // Checked before the click, so a click in the same frame still wins and leaves the
            // value at 1.
            if (_animator.GetAnimatorTransitionInfo(0).userNameHash == TRANSITION_ACTION_FINISH_ID)
            {
                Action = 0;
            }

            if (Input.GetMouseButtonDown(0))
            {
                Action = 1;
            }
        }
    }
}
