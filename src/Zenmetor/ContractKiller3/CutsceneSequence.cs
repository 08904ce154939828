/*
 * Runs a cutscene as a chain of GameActions on a given GameObject, adding the fade and camera
 * components it uses and initialising them at construction. StartSequence appends a final call
 * that reports Complete and then destroys the sequence and both components; Terminate stops the
 * sequence and reports the caller's status instead. The finish callback is cleared after use, so
 * it runs at most once for whichever of these comes first.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.HUD;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CutsceneSequence
    {
        private System.Action<FinalSequence.CompleteStatus> _onFinish;
        
        public FadeToBlackController fadeToBlack { get; private set; }
        public CutsceneCameraController cameraController { get; private set; }
        private GameAction cutsceneSequence;
        /// <param name="mainObject">Object which containts main part of sequence logic.</param>
        public CutsceneSequence(GameObject mainObject)
        {
            // Each component gets Init right after being added, before any command can use it.
            fadeToBlack = mainObject.AddComponent<FadeToBlackController>();
            cameraController = mainObject.AddComponent<CutsceneCameraController>();
            fadeToBlack.Init();
            cameraController.Init();
        }

        public void StartSequence(GameAction[] commands, System.Action<FinalSequence.CompleteStatus> onFinish)
        {
            _onFinish = onFinish;

            // Copies the commands so appending the final call leaves the caller's array unchanged.
            var fullCommandList = new List<GameAction>(commands);
            fullCommandList.Add(new ActionCall(() =>
                {
                    if (_onFinish != null)
                    {
                        _onFinish(FinalSequence.CompleteStatus.Complete);
                        _onFinish = null;
                    }
                    DestroyCutscene();
                }));
            cutsceneSequence = new ActionSequence(fullCommandList);
            cutsceneSequence.Start();
        }

        public void Terminate(FinalSequence.CompleteStatus status)
        {
            if (cutsceneSequence!=null)
            {
                cutsceneSequence.Terminate();
            }
            if (_onFinish != null)
            {
                _onFinish(status);
                _onFinish = null;
            }
        }

        void DestroyCutscene()
        {
            //stop sequence due to Unity default MonoBehaviour's workflow
            if (cutsceneSequence != null)
            {
                cutsceneSequence.Terminate();
                cutsceneSequence = null;
            }

            if (fadeToBlack != null)
            {
                // Object.Destroy removes each component from the GameObject; the object itself
                // stays.
                Object.Destroy(fadeToBlack);
                fadeToBlack = null;
            }

            if (cameraController != null)
            {
                Object.Destroy(cameraController);
                cameraController = null;
            }
        }
    }
}
