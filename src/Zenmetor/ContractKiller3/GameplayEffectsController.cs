/*
 * Applies a mission's gameplay effects. Start copies the mission's player and enemy effect lists,
 * applies and removes the one-shot start effects (TimeDecrease on the timer, BetterMedkit as a
 * medkit bonus message), indexes the rest by effect type and subscribes to unit spawns. Each
 * spawned unit gets the player or enemy table according to its spawn type: HP and damage scaling,
 * blocked HP, drone weapon boosts, one-time player damage or a timed drone shutdown. MultFor
 * effects only scale their base effect. Stop unsubscribes.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class GameplayEffectsController : Message.ISubscriber, UnitSpawnedMessage.ISubscriber
    {
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                Logger.SetLoggerName("Gameplay.EffectsController");
            }
        }

        private Dictionary<GameplayEffectType, GameplayEffect> _enemySpawnEffects;
        private Dictionary<GameplayEffectType, GameplayEffect> _playerSpawnEffects;

        public void Start()
        {
            List<GameplayEffect> effects = null;
            if (PrototypeGame.Mission.playerEffects != null)
            {
                effects = new List<GameplayEffect>(PrototypeGame.Mission.playerEffects);
                HandleStartEffects(effects);
                // Each effect type may appear once; a duplicate type makes ToDictionary throw
                // ArgumentException.
                _playerSpawnEffects = effects.ToDictionary(eff => eff.conf.type);
            }
            if (PrototypeGame.Mission.enemyEffects != null)
            {
                effects = new List<GameplayEffect>(PrototypeGame.Mission.enemyEffects);
                _enemySpawnEffects = effects.ToDictionary(eff => eff.conf.type);
            }
            GameMessenger.Get<UnitSpawnedMessage>().Subscribe(this);
        }

        public void Stop()
        {
            GameMessenger.Get<UnitSpawnedMessage>().Unsubscribe(this);
        }

        public void OnUnitSpawned(UnitSpawnedMessage.Type type, Unit unit)
        {
            // Player and player-drone spawns use the player table; every other spawn type uses the
            // enemy table.
            var effectsToApply = type == UnitSpawnedMessage.Type.Player || type == UnitSpawnedMessage.Type.PlayerDrone
                ? _playerSpawnEffects
                : _enemySpawnEffects;

            // Returns when the mission defined no effects for this side.
            if (effectsToApply == null || effectsToApply.Count == 0)
                return;

            GameplayEffect hpEffect, drivedHpMultEffect, 
                           dmgEffect, drivedDmgMultEffect,
                           permHealthEffect, 
                           droneEffect, droneMultEffect,
                           oneTimeHealthEffect, droneRestrictEffect;

            //Enemy's/player's effect processing

            // BonusTotalHP + MultForBonusTotalHP
            if (type == UnitSpawnedMessage.Type.Enemy || type == UnitSpawnedMessage.Type.Player)
            {
                if (effectsToApply.TryGetValue(GameplayEffectType.BonusTotalHP, out hpEffect))
                {
                    var val = 1f;
                    if (effectsToApply.TryGetValue(GameplayEffectType.MultForBonusTotalHP, out drivedHpMultEffect))
                        val = drivedHpMultEffect.value;

                    // Example: totalHP 100 with BonusTotalHP 0.5 and multiplier 2 gives 100 × (1 +
                    // 0.5 × 2) = 200; without a multiplier it gives 150.
                    unit.destructible.totalHP *= 1 + hpEffect.value * val;
                    GameMessenger.Get<MessageUnitHealthChanged>().Send(unit);
                }

                // BonusWeaponDamage + MultForBonusWeaponDamage
                if (effectsToApply.TryGetValue(GameplayEffectType.BonusWeaponDamage, out dmgEffect))
                {
                    var val = 1f;
                    if (effectsToApply.TryGetValue(GameplayEffectType.MultForBonusWeaponDamage, out drivedDmgMultEffect))
                        val = drivedDmgMultEffect.value;

                    // Same factor as HP: 1 + value × multiplier, with the multiplier defaulting to
                    // 1.
                    unit.ModifyWeaponsDamage(1 + dmgEffect.value * val);
                }

                if (effectsToApply.TryGetValue(GameplayEffectType.PermanentHealthChange, out permHealthEffect))
                {
                    // Blocked HP takes the effect value unscaled.
                    unit.destructible.blockedHP = permHealthEffect.value;
                    GameMessenger.Get<MessageUnitHealthChanged>().Send(unit);
                    GameMessenger.Get<GameplayEffectAppliedMessage>().Send(permHealthEffect);
                }
            }

            //Drone's effects processing
            if (type == UnitSpawnedMessage.Type.BossDrone || type == UnitSpawnedMessage.Type.PlayerDrone)
            {
                var val = 1f;
                if (effectsToApply.TryGetValue(GameplayEffectType.MultForBetterDrone, out droneMultEffect))
                    val = droneMultEffect.value;

                // Each drone weapon gets value × multiplier, for example 0.2 × 1.5 = 0.3.
                if (effectsToApply.TryGetValue(GameplayEffectType.BetterDrone, out droneEffect))
                {
                    var drone = unit as SupportDrone.SupportDrone;
                    foreach (var weapon in drone.weapons)
                        weapon.ApplyBonusEffect(droneEffect.value * val);
                }
            }

            if (type == UnitSpawnedMessage.Type.Player)
            {
                //kick-target effect processing by dealing unavoidable damage
                if (effectsToApply.TryGetValue(GameplayEffectType.OneTimeHealthChange, out oneTimeHealthEffect))
                {
                    // The damage is a fraction of max HP: maxHP 200 with value 0.25 deals 50
                    // unavoidable damage.
                    unit.destructible.ReceiveUnavoidableDamage(unit.destructible.maxHP * oneTimeHealthEffect.value);
                    GameMessenger.Get<MessageUnitHealthChanged>().Send(unit);
                    GameMessenger.Get<GameplayEffectAppliedMessage>().Send(oneTimeHealthEffect);
                }
            }
            else if (type == UnitSpawnedMessage.Type.PlayerDrone &&
                effectsToApply.TryGetValue(GameplayEffectType.DroneRestriction, out droneRestrictEffect))
            {
                // The drone is deactivated on the next frame and reactivated after value seconds,
                // unless the wait ends with an exception.
                DelayedCall.ExecuteOnNextFrame(unit.Deactivate);
                var waitOp = new Zenmetor.ContractKiller3.AOps.WaitForSecondsOperation(droneRestrictEffect.value, GameplayController.PlayerController.Protagonist.gameObject);
                waitOp.finished += () =>{ if (waitOp.exception == null) unit.Activate(); };
                GameMessenger.Get<GameplayEffectAppliedMessage>().Send(droneRestrictEffect);
            }
        }

        private void HandleStartEffects(List<GameplayEffect> effects)
        {
            if (effects == null)
                return;
            
            // Iterates backwards so RemoveAt(i) never shifts an entry that has not been visited
            // yet.
            for (int i = effects.Count - 1; i >= 0; --i)
            {
                var effect = effects[i];
                var needSendEffect = true;
                switch (effect.conf.type)
                {
                    case GameplayEffectType.TimeDecrease:
                        // Negated then truncated toward zero: a value of 15.7 shortens the timer
                        // by 15 seconds.
                        GameplayController.UpdateTimerByValue((int)-effect.value);
                        break;
                    case GameplayEffectType.BetterMedkit:
                        var var = 1f;
                        // MultForBetterMedkit falls to the default case and stays in the list, so
                        // it is found wherever it sits; value 0.3 with multiplier 2 sends 0.6.
                        var drivedMedkitEffect = effects.Find(e => e.conf.type == GameplayEffectType.MultForBetterMedkit);
                        if (drivedMedkitEffect != null)
                            var = drivedMedkitEffect.value;

                        GameMessenger.Get<MessageMedkitBonusEffect>().Send(effect.value * var);
                        break;
                    default:
                        needSendEffect = false;
                        break;
                }
                
                if (needSendEffect)
                {
                    GameMessenger.Get<GameplayEffectAppliedMessage>().Send(effect);
                    // Handled start effects are removed, so they do not enter the spawn
                    // dictionary.
                    effects.RemoveAt(i);
                }
            }
        }
    }
}
