using Zenmetor.ContractKiller3.Messages;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Plays the ambient loop of the room that was activated last (RoomRef.ambient_sound_id). A room
    /// with the same ambient sound keeps the loop going; a room without one stops it.
    /// </summary>
    public class AmbientSounds : MessageRoomActivated.ISubscriber
    {
        private string _soundId;
        private ISoundEffectInstance _ambient;

        public void Init()
        {
            // Makes a repeated Init start from silence with a single subscription.
            Release();
            GameMessenger.Get<MessageRoomActivated>().Subscribe(this);
        }

        public void Release()
        {
            GameMessenger.Get<MessageRoomActivated>().Unsubscribe(this);
            StopAmbient();
        }

        public void OnRoomActivated(Room room)
        {
            // Rooms are looked up by their object's name, as Room itself does.
            RoomRef roomRef = ((IReference)Env.play.reference).Find<RoomRef>(room.name);
            string soundId = roomRef != null ? roomRef.ambient_sound_id : null;
            if (soundId == _soundId && _ambient != null)
            {
                return;
            }

            StopAmbient();
            if (string.IsNullOrEmpty(soundId) || Zenmetor.SoundManager.SoundManager.Instance == null)
            {
                return;
            }

            _ambient = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(soundId);
            _soundId = soundId;
            if (_ambient != null)
            {
                _ambient.Play();
            }
        }

        private void StopAmbient()
        {
            if (_ambient != null)
            {
                _ambient.Stop();
                _ambient.Dispose();
                _ambient = null;
            }
            _soundId = null;
        }
    }
}
