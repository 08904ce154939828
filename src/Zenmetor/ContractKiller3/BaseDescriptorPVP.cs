/*
 * Holds fixed base values for PvP instead of computing them from upgrades, overriding the virtual
 * AI level, sentry gun level, health and tier to return stored numbers.
 */
using System.Collections.Generic;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;

using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class BaseDescriptorPVP : BaseDescriptor
    {
        int _ai_level;
        int _sentry_gun_level;
        float _player_health;
        float _tier;

        /// <summary>
        /// Computes the values through a temporary full BaseDescriptor and copies them, while this
        /// object's own references stay unset because the parameterless base constructor runs.
        /// </summary>
        public BaseDescriptorPVP(string roomSetId, string unitSetId, List<BaseUpgradeRef> baseUpgrades)
        {
            _roomSetId = roomSetId;
            BaseDescriptor descr = new BaseDescriptor(RoomSetId, unitSetId, baseUpgrades);
            _ai_level = descr.ai_level;
            _sentry_gun_level = descr.sentry_gun_level;
            _player_health = descr.player_health;
            _power = descr.power;
        }

        /// <summary>
        /// Takes already known values directly, with no reference lookups.
        /// </summary>
        public BaseDescriptorPVP(string roomSetId, long power, int ai_level, int sentry_gun_level, float player_health, float tier)
        {
            _roomSetId = roomSetId;
            _power = power;
            _ai_level = ai_level;
            _sentry_gun_level = sentry_gun_level;
            _player_health = player_health;
            _tier = tier;
        }

        public override int ai_level { get { return _ai_level; } }
        public override int sentry_gun_level { get { return _sentry_gun_level; } }
        public override float player_health { get { return _player_health; } }
        public override float Tier { get { return _tier; } }
    }
}
