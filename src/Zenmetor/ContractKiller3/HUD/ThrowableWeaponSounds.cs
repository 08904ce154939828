using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3.HUD
{
    /// <summary>
    /// The sound effects of the throwable weapons (throw, fetch, hit or explosion, sticking), one
    /// effect per sound id, shared by the weapons that use the same id.
    /// </summary>
    public class ThrowableWeaponSounds
    {
        private Dictionary<string, ISoundEffect> _effects = new Dictionary<string, ISoundEffect>();

        /// <summary>
        /// Loads the effect of every sound id the throwable weapons of the reference name.
        /// </summary>
        public void Init()
        {
            // A repeated Init disposes the effects it loaded before.
            Release();

            foreach (ThrowableWeaponRef weapon in ((IReference)Env.play.reference).GetAll<ThrowableWeaponRef>())
            {
                Load(weapon.sound_id);
                Load(weapon.throw_sound_id);
                Load(weapon.fetch_sound_id);
                StickyGrenadeWeaponRef sticky = weapon as StickyGrenadeWeaponRef;
                if (sticky != null)
                {
                    Load(sticky.sticky_sound_id);
                }
            }
        }

        public void Release()
        {
            foreach (ISoundEffect effect in _effects.Values)
            {
                effect.Dispose();
            }
            _effects.Clear();
        }

        /// <summary>
        /// Plays the sound at the position; an empty id or one without a sound does nothing.
        /// </summary>
        public void Play(string soundId, Vector3 position)
        {
            ISoundEffect effect = Load(soundId);
            if (effect != null)
            {
                effect.Play(position);
            }
        }

        private ISoundEffect Load(string soundId)
        {
            if (string.IsNullOrEmpty(soundId))
            {
                return null;
            }

            ISoundEffect effect;
            if (!_effects.TryGetValue(soundId, out effect))
            {
                effect = Zenmetor.SoundManager.SoundManager.Instance.GetEffect(soundId);
                if (effect != null)
                {
                    _effects.Add(soundId, effect);
                }
            }
            return effect;
        }
    }
}
