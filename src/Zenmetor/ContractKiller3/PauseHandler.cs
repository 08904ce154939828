using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Zenmetor.ContractKiller3 {
	public class PauseHandler : MonoBehaviour, Message.ISubscriber, MessageInput.ISubscriber {

		private PauseDialog _pauseDialog = null;
        private bool _active;

		void Start() {
			_pauseDialog = PauseDialog.Create(OnClose, Env.play.rules.gameState.gameSettingsData);

			GameMessenger.Get<MessageInput>().Subscribe(this);

			_pauseDialog.Hide();
			_active = false;
		}

        void OnDestroy() {
            GameMessenger.UnsubscribeFromAll(this);
        }

        public void OnInput(MessageInput.Type inputType, bool pressed) {
            if (pressed && inputType == MessageInput.Type.Pause && _pauseDialog != null && !_active) {
				Env.playTime.PushTimeScale(0f);
				_pauseDialog.Show();
                _active = true;
                GameMessenger.Get<MessagePauseStarted>().Send();
			}
		}

		private void OnClose() {
            _active = false;
			Env.playTime.PopTimeScale();
            GameMessenger.Get<MessagePauseFinished>().Send();
		}

        private void Update() {
            if (Env.isPause && Env.pauseAction)            
            {
                OnInput(MessageInput.Type.Pause, true);
                Env.pauseAction = false;
            }
            else if (!Env.isPause && Env.pauseAction)
            {
                _pauseDialog.OnResumeClicked();
                Env.pauseAction = false;
            }
        }
    }
}
