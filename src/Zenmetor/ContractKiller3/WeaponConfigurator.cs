/*
 * Builds weapon objects for players and AI guards from their descriptor data. Both creation paths
 * use LoadModel to spawn a prefab and pull out the weapon component. The player path then attaches
 * the descriptor and owner and adds enemy-team collision layers. The AI path maps the guard's data
 * into an AIWeaponProperties and passes it to Init.
 */
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public static class WeaponConfigurator
    {
        public static PlayerWeapon CreatePlayerWeaponInstance(PlayerWeaponDescriptor descriptor, DestructibleActor actor)
        {
            var weapon = LoadModel<PlayerWeapon>(descriptor.prefab_third_view);
            // The descriptor and owner are set before the layer setup, which reads the actor's
            // team.
            weapon.SetDescriptor(descriptor);
            weapon.owner = actor;
            SetupWeaponLayersForActor(weapon, actor);
            return weapon;
        }

        public static AIWeapon CreateAIWeaponInstance(GuardRef guardRef)
        {
            var weapon = LoadModel<AIWeapon>(guardRef.prefab_third_view);
            // The weapon is spawned first because its concrete type decides the rocket-specific
            // values in the properties.
            var properties = CreateAIWeaponProperties(weapon, guardRef);
            weapon.Init(properties);
            return weapon;
        }

        public static AIWeaponProperties CreateAIWeaponProperties(AIWeapon weapon, GuardRef guardRef)
        {
            // Most fields copy the guard data directly. The shot sound is a random available
            // optional asset for the tag if one exists, otherwise the tag itself. RPG weapons get
            // velocity 20 and a hit-effect probability of 1; others get 150 and the current
            // quality setting.
            return new AIWeaponProperties
            {
                ammoCapacity = guardRef.clip_size,
                burstSize = guardRef.bullets_in_burst,
                damage = guardRef.damage_value,
                damageInCover = guardRef.cover_damage_value,
                dispersion = guardRef.dispersion,
                pelletsPerShot = guardRef.pellets_per_shot,
                reloadTime = guardRef.reload_time,
                shotInterval = Utils.GetShotInterval(guardRef.fire_rate),
                shotSound = Env.play.HasAvailableOptionalAssetsByTag(guardRef.shoot_sound_id)
                    ? Env.play.GetAvailableOptionalAssetsByTag(guardRef.shoot_sound_id).GetRandom().path
                    : guardRef.shoot_sound_id,
                projectileVelocity = (weapon is AIRpgWeapon) ? 20 : 150,
                playHitEffectProbability = (weapon is AIRpgWeapon) ? 1 : Env.qualitySettings.Quality.currentQuality.envHitEffectPlayProbability,
                fullDamageRadius = guardRef.explosion_inner_radius,
                reducedDamageRadius = guardRef.explosion_outer_radius,
                reducedDamage = guardRef.outer_damage,
                rocketFlightTime = 2f,
            };
        }

        public static T LoadModel<T>(string path) where T : Weapon
        {
            var model = Utils.LoadAndInstantiate(path);
            // The prefab must contain a T somewhere in its hierarchy, since the result is used
            // without a check.
            var prefabComponent = model.GetComponentInChildren<T>();
            prefabComponent.transform.parent = null;
            // When the component sits on a child, the detached child survives and the rest of the
            // spawned hierarchy is destroyed.
            if (model != prefabComponent.gameObject)
            {
                Object.DestroyImmediate(model);
            }
            return prefabComponent;
        }

        public static void SetupWeaponLayersForActor(Weapon weapon, DestructibleActor actor)
        {
            var ammoWeapon = weapon as AmmoWeapon;
            if (ammoWeapon != null)
            {
                var enemyLayerMask = (int)TeamManager.Instance.GetTeamMask(TeamManager.GetOppositeTeam(actor.team));
                // The OR adds the opposing team's layers and keeps bits already in the mask;
                // weapons that are not an AmmoWeapon are left unchanged.
                ammoWeapon.collisionLayerMask |= enemyLayerMask;
            }
        }
        
    }
}
