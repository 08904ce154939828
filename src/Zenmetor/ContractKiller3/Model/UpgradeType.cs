/*
 * Names the parameters an upgrade can change; no member has an explicit value, so they number from
 * 0 in the order written, and inserting or reordering one shifts the value of every member after
 * it.
 */
namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// Parameter an upgrade changes. Base parameters start with Consts.BASE_PARAMETER_ID_PREFIX.
    /// </summary>
    public enum UpgradeType{
        base_parameter_tier,
        base_parameter_player_health,
        base_parameter_ai_level,
        base_parameter_sentry_gun_level,
        base_parameter_economy,
        base_parameter_tc_generation_per_hour,
        base_parameter_supply_cap,
        base_parameter_vault_cap,
        base_parameter_steal_cap,
        /// <summary>
        /// From here to the end the members are weapon parameters, prefixed weapon_parameter_
        /// instead of the base prefix.
        /// </summary>
        weapon_parameter_damage,
        weapon_parameter_clip_size,
        weapon_parameter_fire_rate,
        weapon_parameter_reload_time,
        weapon_parameter_damage_per_charge,
        weapon_parameter_charges_per_second,
        weapon_parameter_max_charges,
        weapon_parameter_overheat_time,
    }
}
