using UnityEngine;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// The gameplay music object (the prefab named by "emotion_music_prefab_path"): it plays its
    /// music while it exists, and destroying it ends the music.
    /// </summary>
    public class EmotionMusic : MonoBehaviour
    {
        /// <summary>
        /// The sound id of the music, set on the prefab.
        /// </summary>
        public string musicId;

        private ISoundEffectInstance _music;

        private void Start()
        {
            if (string.IsNullOrEmpty(musicId) || Zenmetor.SoundManager.SoundManager.Instance == null)
            {
                return;
            }

            _music = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(musicId);
            if (_music != null)
            {
                _music.Play();
            }
        }

        private void OnDestroy()
        {
            if (_music != null)
            {
                _music.Stop();
                _music.Dispose();
                _music = null;
            }
        }
    }
}
