/*
 * Handles an AI unit's death. Each behaviour creates one hidden corpse ragdoll at preload and
 * reuses it. On destruction the corpse is shown, the unit's weapon is dropped, and the unit is
 * deactivated and returned to the level's pool. Preload must run before Init or Destructed, since
 * both use the corpse it creates.
 */
using Zenmetor.Actor;
using Zenmetor.CharacterActor;
using Zenmetor.Destructible;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class AIUnitDestructionBehaviour : DestructionBehaviour
    {
        private CorpseActor _corpse;

        public override void Preload(Actor.Actor actor)
        {
            base.Preload(actor);

            // The null check stops repeated preloads from creating a second corpse.
            if (_corpse == null)
            {
                _corpse = Utils.LoadAndInstantiate("Units/Prefabs/CommonCorpse").GetComponent<CorpseActor>();
                _corpse.PrepareRagdoll(actor);
                _corpse.gameObject.SetActive(false);
            }
        }

        public override void Init(Actor.Actor actor)
        {
            base.Init(actor);
            
            // Hides the corpse on every init, including reuse after the unit comes back from the
            // pool.
            _corpse.gameObject.SetActive(false);
        }

        public override void Cleanup()
        {
            base.Cleanup();
        }

        protected override void Destructed(DestructibleActor actor, IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            // Weapons without isCorpseGenerated skip the corpse and the weapon drop, but the unit
            // is still deactivated and pooled.
            if (weapon.isCorpseGenerated)
            {
                _corpse.gameObject.SetActive(true);
                _corpse.Init(actor, hitable, damage, weapon);

                AIWeapon corpseWeapon = actor.GetComponentInChildren<AIWeapon>();
                if (corpseWeapon != null)
                {
                    corpseWeapon.Drop();

                    // Runs when the corpse disappears; the dropped weapon's active state then
                    // follows the unit's object, or turns on if the unit is gone.
                    _corpse.Disappearing += () =>
                                            {
                                                // Activate weapon object after AI unit is dead (unit becomes
                                                // inactive) and his corpse becomes inactive too.
                                                if (actor.destructible == null || actor.destructible.isDestructed)
                                                    corpseWeapon.gameObject.SetActive(actor == null || actor.gameObject.activeSelf);
                                            };
                }
            }

            actor.Deactivate();

            Level.Instance.UnitsPool.ReturnUnit(actor as Unit);
        }
    }
}
