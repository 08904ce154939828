/*
 * Runs an action after a sequence of yield instructions, using a temporary game object per call.
 * The static entry points build the instruction list and call Execute, which creates the object
 * and stores the queue and action; Start then launches a coroutine that yields each instruction in
 * order, invokes the action and destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class DelayedCall : MonoBehaviour
    {
        private const string OBJECT_NAME = "DelayedCall";
        /// <summary>
        /// Incremented in each Awake and never decremented; the name is built before AddComponent
        /// runs Awake, so the first object is "DelayedCall_0".
        /// </summary>
        private static int _instancesCounter = 0;

        private Queue<YieldInstruction> _yieldInstructions;
        private Action _action;

        #region Public

        /// <summary>
        /// Executes the action on the next frame
        /// </summary>
        /// <param name="action"></param>
        public static void ExecuteOnNextFrame(Action action)
        {
            // With frame counts of 0 or less the list is empty and the action runs on the
            // coroutine's first step in Start.
            ExecuteAfterFrames(action, 1);
        }

        /// <summary>
        /// Executes the action after specified amount of frames
        /// </summary>
        /// <param name="action"></param>
        /// <param name="framesCount"></param>
        public static void ExecuteAfterFrames(Action action, int framesCount)
        {
            var yieldInstructions = new List<YieldInstruction>();
            for (int i = 0; i < framesCount; i++)
            {
                // One end-of-frame wait per frame; 3 frames queue three waits.
                yieldInstructions.Add(new WaitForEndOfFrame());
            }
            Execute(yieldInstructions, action);
        }

        /// <summary>
        /// Executes the action after specified amount of seconds
        /// </summary>
        /// <param name="action"></param>
        /// <param name="seconds"></param>
        public static void ExecuteAfterSeconds(Action action, float seconds)
        {
            Execute(new YieldInstruction[]
                        {
                            new WaitForSeconds(seconds)
                        }, action);
        }

        /// <summary>
        /// Executes the action after the yield instructions are finished
        /// </summary>
        /// <param name="yieldInstructions"></param>
        /// <param name="action"></param>
        public static void Execute(IEnumerable<YieldInstruction> yieldInstructions, Action action)
        {
            var component = new GameObject(GetName()).AddComponent<DelayedCall>();
            // The queue copies the sequence now, so later changes to the caller's collection have
            // no effect.
            component._yieldInstructions = new Queue<YieldInstruction>(yieldInstructions);
            // A null action throws only after the waits, when the coroutine invokes it.
            component._action = action;
        }

        #endregion

        #region MonoBehaviour

        private void Awake()
        {
            _instancesCounter++;
        }

        private void Start()
        {
            // Waiting begins when Start runs, not when Execute was called.
            StartCoroutine(CoroutineAction());
        }

        private void OnDestroy()
        {
            // Clearing the queue drops the pending instructions if the object is destroyed before
            // the action runs.
            _yieldInstructions.Clear();
            _yieldInstructions = null;
            _action = null;
        }

        #endregion

        #region Private and Protected

        private static string GetName()
        {
            // Produces names such as "DelayedCall_3".
            return string.Format("{0}_{1}", OBJECT_NAME, _instancesCounter);
        }

        private IEnumerator CoroutineAction()
        {
            // Each instruction is yielded and removed in turn, so the queue is empty when the
            // action runs.
            while (_yieldInstructions.Count > 0)
            {
                yield return _yieldInstructions.Dequeue();
            }

            _action();
            // If the action throws, this line is not reached and the object stays in the scene.
            Destroy(gameObject);
        }

        #endregion
    }
}
