/*
 * Charging particles whose playback speed is scaled so the authored effect fits a requested
 * duration.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class WeaponChargingEffect : WeaponSimpleVisualEffect
    {
        public float EffectLength = 5.0f;

        private float _playbackSpeed = 1.0f;

        public void SetupRequiredLength(float length)
        {
            // Playback speed is the authored length over the required length, so 5 over 2.5 gives
            // 2; call this before Play, since only systems started in Play get the speed.
            _playbackSpeed = EffectLength / length;
        }

        public override void Stop()
        {
            foreach (ParticleSystem ps in _particleSystems)
            {
                if (ps.isPlaying)
                {
                    // Clear removes live particles immediately instead of letting them die out.
                    ps.Clear();
                    ps.Stop();
                }
            }
            return;
        }

        public override void Play()
        {
            foreach (ParticleSystem ps in _particleSystems)
            {
                if (!ps.isPlaying)
                {
                    ps.Play();
                    ps.playbackSpeed = _playbackSpeed;
                }
            }
            return;
        }
    }
}
