/*
 * Plays explosion sounds on request. GameplaySoundMessage broadcasts a sound id and position to
 * subscribers. On Init, GameplaySoundManager resolves each Sound's reference key to a sound
 * effect, subscribes and starts ambient sounds. Release clears the effects, releases the ambient
 * sounds and unsubscribes, and Init calls it first.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class GameplaySoundMessage : Message
    {
        public interface ISubscriber : Message.ISubscriber 
        {
            void OnPlaySound( GameplaySoundManager.Sound sound, Vector3 pos);
        }

        public void Send( GameplaySoundManager.Sound sound, Vector3 pos )
        {
            SendAll( delegate( Message.ISubscriber s ) { (s as ISubscriber).OnPlaySound( sound, pos ); } );
        }
    }

    public class GameplaySoundManager : GameplaySoundMessage.ISubscriber
    {
        public enum Sound
        {
            Explosion,
            SGExplosion,
            BarrelExplosion,
            CarExplosion,
        }

        /// <summary>
        /// Only Sounds listed here get an effect; OnPlaySound's indexer throws KeyNotFoundException
        /// for any other.
        /// </summary>
        private Dictionary<Sound, string> SoundParamNames = new Dictionary<Sound, string>()
        {
            { Sound.Explosion, "explosion" },
            { Sound.SGExplosion, "explosion_sentrygun" },
            { Sound.BarrelExplosion, "explosion_barrel" },
            { Sound.CarExplosion, "explosion_car" }
        };

        private Dictionary<Sound, Zenmetor.SoundManager.ISoundEffect> _sounds = new Dictionary<Sound, Zenmetor.SoundManager.ISoundEffect>();
        
        private AmbientSounds _ambientSoundManager;

        public void Init()
        {
            Release();

            foreach (var pair in SoundParamNames)
                AddSound(pair.Key, pair.Value);
            GameMessenger.Get<GameplaySoundMessage>().Subscribe(this);

            _ambientSoundManager = new AmbientSounds();
            _ambientSoundManager.Init();
        }

        public void Release()
        {
            // Unsubscribing here as well means an Init after Release subscribes only once.
            _sounds.Clear();
            if (_ambientSoundManager != null)
            {
                _ambientSoundManager.Release();
                _ambientSoundManager = null;
            }

            GameMessenger.Get<GameplaySoundMessage>().Unsubscribe(this);
        }

        public void OnPlaySound( Sound sound, Vector3 pos)
        {
            _sounds[sound].Play(pos);
        }

        private void AddSound(Sound sound, string paramName)
        {
            string path = Zenmetor.ContractKiller3.Model.SoundsRef.GetString(Env.play.reference, paramName);
            // The reference key resolves to a path, and the path to an effect from the shared
            // sound manager.
            _sounds[sound] = Zenmetor.SoundManager.SoundManager.Instance.GetEffect(path);
        }

    }
}
