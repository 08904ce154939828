/*
 * Drives a shader shield parameter on a character's skinned materials from shield-change messages.
 * Start subscribes and picks which Destructible to follow; player hands follow the protagonist's
 * Destructible rather than one on their own object. Materials are gathered lazily on the first
 * positive shield value, and OnDestroy unsubscribes.
 */
using System.Collections.Generic;
using Zenmetor.Destructible;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class Shield : MonoBehaviour, Message.ISubscriber, MessageShieldChanged.ISubscriber
    {
        private const string SHIELD_TEXTURE_NAME = "_ShieldTex";
        private const string SHIELD_VARIABLE_NAME = "_Shield";

        private bool _initialized;

        private Destructible.Destructible _destructible;
        private List<Material> _materials = new List<Material>();

        private void Start()
        {
            GameMessenger.Get<MessageShieldChanged>().Subscribe(this);
            if (GetComponent<PlayerHands>() != null)
            {
                _destructible = GameplayController.PlayerController.Protagonist.destructible;
            }
            else
            {
                _destructible = GetComponent<Destructible.Destructible>();
            }
        }

        private void OnDestroy()
        {
            _materials = null;
            _destructible = null;
            GameMessenger.Get<MessageShieldChanged>().Unsubscribe(this);
        }

        public void OnShieldChanged(Destructible.Destructible destructible, float percentage)
        {
            // Messages for every Destructible arrive here, so only the followed one is acted on.
            if (_destructible == destructible)
            {
                if (percentage > 0)
                {
                    if (!_initialized)
                    {
                        Init();
                    }
                    // The shader value is half the percentage, so 0.8 becomes 0.4; zero or below
                    // writes 0 without gathering materials, which does nothing before Init.
                    SetShieldValue(percentage * 0.5f);
                }
                else
                {
                    SetShieldValue(0);
                }
            }
        }

        private void Init()
        {
            _initialized = true;
            SkinnedMeshRenderer[] rs = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer r in rs)
            {
                // Renderer.materials returns per-renderer instances, so changing them affects only
                // this object; only materials whose shader has a shield texture are kept.
                foreach (Material mat in r.materials)
                {
                    Texture shieldTex = mat.GetTexture(SHIELD_TEXTURE_NAME);
                    if (shieldTex != null)
                    {
                        _materials.Add(mat);
                    }
                }
            }

            if (_materials.Count == 0)
            {
                // With no shield-capable material the component removes itself, which also
                // unsubscribes it in OnDestroy.
                Destroy(this);
            }
        }

        private void SetShieldValue(float shieldValue)
        {
            _materials.ForEach(mat => mat.SetFloat(SHIELD_VARIABLE_NAME, shieldValue));
        }
    }
}
