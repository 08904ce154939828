/*
 * Holds shared static state for setting entity values: a two-level table of value setters, looked
 * up first by a System.Type and then by a string key, plus one field for each ListWrapper element
 * type listed below. Because the class is static and partial, its members need no instance, and
 * other parts of the class can add to it. Nothing here assigns these fields, so setters starts as
 * null.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public static partial class EntityValuesSetterData
    {
        /// <summary>
        /// Lookup takes two steps: the outer dictionary picks the inner table for an entity Type,
        /// and that table maps a string key to a ValueSetter.
        /// </summary>
        public static Dictionary<Type, Dictionary<string, EntityValuesSetter.ValueSetter>> setters;
        /// <summary>
        /// Each field below closes ListWrapper over a different element type, including the
        /// primitives string, int and float, so each constructed generic type is named in code.
        /// </summary>
        public static AttributeValueReader.ListWrapper<AIBossPVPRef.BossLevelSettings> listwrapperDummy0;
        public static AttributeValueReader.ListWrapper<RoomWaveSet> listwrapperDummy1;
        public static AttributeValueReader.ListWrapper<string> listwrapperDummy2;
        public static AttributeValueReader.ListWrapper<ClanWarFieldCellRef> listwrapperDummy3;
        public static AttributeValueReader.ListWrapper<ClanWarSeasonRewardRef> listwrapperDummy4;
        public static AttributeValueReader.ListWrapper<ClanWarSeasonRef.TimeSlot> listwrapperDummy5;
        public static AttributeValueReader.ListWrapper<StoreItemRef> listwrapperDummy6;
        public static AttributeValueReader.ListWrapper<CraftRecipeRef.Ingredient> listwrapperDummy7;
        public static AttributeValueReader.ListWrapper<RedirectType> listwrapperDummy8;
        public static AttributeValueReader.ListWrapper<int> listwrapperDummy9;
        public static AttributeValueReader.ListWrapper<ScoreRewardRef> listwrapperDummy10;
        public static AttributeValueReader.ListWrapper<ComboRef> listwrapperDummy11;
        public static AttributeValueReader.ListWrapper<TicketRef> listwrapperDummy12;
        public static AttributeValueReader.ListWrapper<float> listwrapperDummy13;
        public static AttributeValueReader.ListWrapper<GameplayEffectRef> listwrapperDummy14;
        public static AttributeValueReader.ListWrapper<OneTimeOfferRef> listwrapperDummy15;
        public static AttributeValueReader.ListWrapper<PVPEventRewardRef> listwrapperDummy16;
        public static AttributeValueReader.ListWrapper<PlayerBodySkinRef.CutsceneSettings> listwrapperDummy17;
        public static AttributeValueReader.ListWrapper<ConversionRef.Point> listwrapperDummy18;
        public static AttributeValueReader.ListWrapper<MysteryBoxRef.MysteryBoxItem> listwrapperDummy19;
        public static AttributeValueReader.ListWrapper<UpgradeRef.AdditionalUpgradeParameter> listwrapperDummy20;
        public static AttributeValueReader.ListWrapper<VIPEventRewardRef> listwrapperDummy21;
    }
}
