/*
 * Keyboard-driven harness for trying the tutorial HUD. Awake subscribes to HUD start and destroy
 * messages, sets the first camera found to a solid colour clear, removes any FadeToBlack, and
 * builds Env.play with the default offline reference data. Each Space press runs the case for the
 * current counter and then increments it; the HUD reference comes from the started message.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
    public class TutorialTestScript : MonoBehaviour, TutorialHUDStartedMessage.ISubscriber, TutorialHUDDestroyedMessage.ISubscriber
    {
        private TutorialHUD _thud;
        private int _step;

        private void Awake()
        {
            GameMessenger.Get<TutorialHUDStartedMessage>().Subscribe(this);
            GameMessenger.Get<TutorialHUDDestroyedMessage>().Subscribe(this);

            // Expects a camera in the scene.
            Camera camera = GameObject.FindObjectOfType(typeof(Camera)) as Camera;
            camera.clearFlags = CameraClearFlags.SolidColor;

            Object fadeToBlack = GameObject.FindObjectOfType(typeof(FadeToBlack));
            if (fadeToBlack != null)
            {
                Debug.LogWarning("Removing FadeToBlack...");
                // Destroys only the FadeToBlack component, not its object.
                Destroy(fadeToBlack);
            }

            Env.play = new Services.Play();
            Env.play.reference = ReferenceReader.ReadDefaultOfflineAndParse();
        }

        private void Start()
        {
            _step = 0;
        }

        private void OnDestroy()
        {
            GameMessenger.Get<TutorialHUDStartedMessage>().Unsubscribe(this);
            GameMessenger.Get<TutorialHUDDestroyedMessage>().Unsubscribe(this);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                Step();
                // Incremented after Step, so the first press runs case 0.
                _step++;
            }
        }

        public void OnTutorialHUDStarted(TutorialHUD thud)
        {
            _thud = thud;
        }

        public void OnTutorialHUDDestroyed()
        {
            _thud = null;
        }

        private void Step()
        {
            // _thud must already be set by OnTutorialHUDStarted. Counter values with no case, such
            // as 2 or anything past 3, do nothing.
            switch (_step)
            {
                case 0:
                    _thud.Message.ShowLocalized("Hide all");
                    _thud.Elements.SetAllVisible(false);
                    break;

                case 1:
                    _thud.Message.ShowLocalized("Show zoom");
                    _thud.Elements.SetVisible(TutorialElements.ItemType.ZoomButton, true);
                    _thud.Arrow.PointAt(_thud.Elements.GetFirst(TutorialElements.ItemType.ZoomButton),
                                        UIWidget.Pivot.TopRight);
                    break;

                case (3):
                    _thud.Arrow.Hide();
                    _thud.Message.Hide();
                    break;
            }
        }
    }
}
