/*
 * Tags the origin of an item or currency change, as passed to OnClanItemAdded and AddStoreItem.
 * Origins include purchases, the store, the tutorial, PvP, clan wars, crafting and cheats, with
 * None for no source.
 */
namespace Zenmetor.ContractKiller3.Game.Server{
    public enum EventSource {
        None,
        IAP,
        TODO,
        Tutorial,
        Game,
        Store,
        VIP,
        Bracket,
        PVP,
        PVPBracket,
        CVA,
        Craft,
        MysteryBox,
        FbInvite,
        FbLogin,
        PushNot,
        ClanWarSeason,
        ClanWarBattle,
        ClanStore,
        EndlessMode,
        Conversion,
        Cheat,
        StealVault,
        StealSupply,
        RateMe
    }
}
