/*
 * Holds the prefix for weapon parameter ids and the full set of tunable weapon stats. These cover
 * fire rate, clip and reload, critical and headshot damage, dispersion, recoil, bullets per shot
 * and burst, and zoom field of view.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3{
    public static class WeaponParameter {
        public const string IdPrefix = "weapon_parameter_";
    }

    public interface IPlayerWeaponParamsRef{
        float fire_rate { get; set; }
        int clip_size { get; set; }
        float reload_time { get; set; }
        float crit_chance { get; set; }
        float crit_damage_multiplier { get; set; }
        float crit_cooldown { get; set; }
        float headshot_damage_multiplier { get; set; }
        float dispersion { get; set; }
        float maxDispersion { get; set; }
        float dispersion_inc_by_shot { get; set; }
        float dispersion_inc_by_moving { get; set; }
        float dispersion_dec_per_sec { get; set; }
        /// <summary>
        /// Each zoom_ dispersion field pairs with the unzoomed field of the same name, giving a
        /// separate set of values while zoomed.
        /// </summary>
        float zoom_dispersion { get; set; }
        float zoom_maxDispersion { get; set; }
        float zoom_dispersion_inc_by_shot { get; set; }
        float zoom_dispersion_inc_by_moving { get; set; }
        float zoom_dispersion_dec_per_sec { get; set; }
        float crosshair_wander { get; set; }
        float recoil_vertical { get; set; }
        float recoil_vertical_max { get; set; }
        float recoil_horizontal { get; set; }
        float recoil_horizontal_max { get; set; }
        float recoil_dec_per_sec { get; set; }
        /// <summary>
        /// The zoom_ recoil fields likewise pair one to one with the recoil fields above.
        /// </summary>
        float zoom_recoil_vertical { get; set; }
        float zoom_recoil_vertical_max { get; set; }
        float zoom_recoil_horizontal { get; set; }
        float zoom_recoil_horizontal_max { get; set; }
        float zoom_recoil_dec_per_sec { get; set; }
        /// <summary>
        /// Together with clip_size, these two are the only whole-number stats; all the others are
        /// floats.
        /// </summary>
        int bullets_per_shot { get; set; }
        int bullets_in_burst { get; set; }
        float damage_delta { get; set; }
        float zooming_fov { get; set; }
    }
}
