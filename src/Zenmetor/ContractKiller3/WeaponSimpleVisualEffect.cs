/*
 * Weapon effect built from the particle systems and renderers on this object and its children,
 * cached once in Awake. Play and Stop touch only systems not already in the wanted state, so
 * repeated calls don't restart or interrupt them. SetVisible hides renderers without stopping the
 * simulation.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class WeaponSimpleVisualEffect : WeaponVisualEffect
    {
        protected ParticleSystem[] _particleSystems;
        protected Renderer[] _renderers;

        void Awake()
        {
            _particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();

            _renderers = gameObject.GetComponentsInChildren<Renderer>();
        }
        
        public override void Play()
        {
            foreach (ParticleSystem ps in _particleSystems)
            {
                if (!ps.isPlaying)
                {
                    ps.Play();
                }
            }
            return;
        }

        public override void Stop()
        {
            foreach (ParticleSystem ps in _particleSystems)
            {
                if (ps.isPlaying)
                {
                    ps.Stop();
                }
            }
            return;
        }

        public override void SetVisible(bool visible)
        {
            foreach (Renderer r in _renderers)
            {
                r.enabled = visible;
            }
        }
    }
}
