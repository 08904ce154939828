namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// Values match the matching CountableItemType members: sc 0, hc 1, tc 6, time 11, fc 13.
    /// </summary>
    public enum ConversionType{
        sc = 0, //starscore
        hc = 1, //hardcurrency
        tc = 6, //techcurrency
        time = 11, //time - special case (countdown)
        fc = 13, //fuscurrency
    }
}
