namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// Member order sets the values that ConversionType relies on, so insert nothing before fc.
    /// </summary>
    public enum CountableItemType{
        sc, //starscore
        hc, //hardcurrency
        medkit, //medkit
        knife, //knife
        frag_grenade, //frag_grenade
        emp_grenade, //emp_grenade
        tc, //techcurrency
        one_energy_recharger, //hpbooster
        full_energy_recharger, //defibrillator
        law_rocket, //law_rocket
        sticky_grenade, //sticky_grenade
        /// <summary>
        /// Neither time nor distinct_by_id is an item kept in stock.
        /// </summary>
        time, //time - special case (countdown)
        distinct_by_id, //distinct_by_id - flag that we need to track only distinct party of countable
        fc, //fuscurrency
        ef, //full energy refill
        ep, //one energy point refill
    }
}
