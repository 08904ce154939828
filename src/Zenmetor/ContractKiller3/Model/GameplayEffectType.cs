namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// Kinds of effects on health, time, damage and drone use.
    /// </summary>
    public enum GameplayEffectType{
        OneTimeHealthChange, //One-time player's health additobal/substract (time bomb/medkit)
        PermanentHealthChange, //Permanent player's health additional/substract
        TimeDecrease, //Middle/end time decrease by given value
        DroneRestriction, //Ban for drone using
        BonusTotalHP, //Additional amount of HP to total player's health value
        BonusWeaponDamage, //Additiona damage value going to every player's shoot
        /// <summary>
        /// BetterMedkit and BetterDrone count toward BonusTotalHP and BonusWeaponDamage.
        /// </summary>
        BetterMedkit, //included in BonusTotalHP, specifically for medical branch 
        BetterDrone, //included in BonusWeaponDamage, specifically for drone branch
        /// <summary>
        /// The Mult entries are multipliers for the matching bonuses above.
        /// </summary>
        MultForBonusTotalHP,
        MultForBonusWeaponDamage,
        MultForBetterMedkit,
        MultForBetterDrone,
    }
}
