/*
 * Builds the description of a mission to play: a PVE mission from an existing MissionRef, or a
 * boss duel (PVP, challenge, clan-war or walled-garden) built from an opponent's base. Each static
 * factory sets the mode flags, assigns or synthesizes a MissionRef and fills effect lists. Player
 * effects come from the local player's contribution and clan levels. Duel factories except walled
 * garden also fill enemy effects from the opponent's levels. Every effect goes through
 * AddGameplayEffect, which wraps a GameplayEffectRef and a level in a GameplayEffect. Game code
 * then reads the flags, effect lists, GetEnemyLevel and GetIntroCutsceneTag.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;


namespace Zenmetor.ContractKiller3
{
	public class MissionDescriptor
	{
		public MissionDescriptor()
		{
		}
		/// <summary>
		/// Uses the given MissionRef as is, and only player effects are added. enemyEffects is
		/// never created here, so it stays null.
		/// </summary>
		public static MissionDescriptor CreatePVE(MissionRef missionRef)
		{
			MissionDescriptor missionDescriptor = new MissionDescriptor();
			missionDescriptor.IsPVP = false;
			missionDescriptor.IsChallenge = false;
			missionDescriptor.IsClanWarDuel = false;
			missionDescriptor.IsRevenge = false;
			missionDescriptor.Ref = missionRef;
			missionDescriptor.IsEndless = missionRef.mission_type == MissionType.endless;
			missionDescriptor.playerEffects = new List<GameplayEffect>();
			// Reads the local player's levels live from the rules; a level of 0 or below adds
			// nothing.
			missionDescriptor.AddPersonalContributionEffects(missionDescriptor.personalContributionLevel, false);
			missionDescriptor.AddClanPerksEffects(missionDescriptor.clanLevel, false);
			return missionDescriptor;
		}
		/// <summary>
		/// Synthesizes the MissionRef from the opponent base's room set and forces a KillBoss
		/// objective. Boss guards are chosen from the two power values.
		/// </summary>
		public static MissionDescriptor CreatePVP(BaseDescriptor baseDesc, string opponentSkin, long sniperPower, long assaultPower, SupportDroneData64 droneData, List<SupportDroneWeaponData64> droneWeaponsData, bool revenge, int opponentClanLevel, int opponentPersonalContributionLevel)
		{
			MissionDescriptor missionDescriptor = new MissionDescriptor();
			missionDescriptor.pvpBossData = MissionDescriptor.GetBossData(baseDesc, sniperPower, assaultPower, droneData, droneWeaponsData);
			missionDescriptor.OpponentSkinId = opponentSkin;
			missionDescriptor.IsPVP = true;
			missionDescriptor.IsChallenge = false;
			missionDescriptor.IsClanWarDuel = false;
			missionDescriptor.IsRevenge = revenge;
			missionDescriptor.IsWalledGarden = false;
			missionDescriptor.Ref = MissionDescriptor.CreateMissionRefFromBase(baseDesc);
			missionDescriptor.Ref.objective = ObjectiveType.KillBoss;
			missionDescriptor.Power = baseDesc.power;
			missionDescriptor.DroneRef = null;
			missionDescriptor.enemyEffects = new List<GameplayEffect>();
			missionDescriptor.playerEffects = new List<GameplayEffect>();
			missionDescriptor.AddPersonalContributionEffects(missionDescriptor.personalContributionLevel, false);
			missionDescriptor.AddClanPerksEffects(missionDescriptor.clanLevel, false);
			// The opponent's levels are passed in rather than read locally. The true flag routes
			// their effects into enemyEffects, which must already exist.
			missionDescriptor.AddPersonalContributionEffects(opponentPersonalContributionLevel, true);
			missionDescriptor.AddClanPerksEffects(opponentClanLevel, true);
			return missionDescriptor;
		}
    
    /// <summary>
    /// Same steps as CreatePVP; only the flags differ, with IsChallenge true and IsPVP false.
    /// </summary>
    public static MissionDescriptor CreateChallengeDuel(BaseDescriptor baseDesc, string opponentSkin, long sniperPower, long assaultPower, SupportDroneData64 droneData, List<SupportDroneWeaponData64> droneWeaponsData, bool revenge, int opponentClanLevel, int opponentPersonalContributionLevel)
		{
			MissionDescriptor missionDescriptor = new MissionDescriptor();
			missionDescriptor.pvpBossData = MissionDescriptor.GetBossData(baseDesc, sniperPower, assaultPower, droneData, droneWeaponsData);
			missionDescriptor.OpponentSkinId = opponentSkin;
			missionDescriptor.IsPVP = false;
			missionDescriptor.IsChallenge = true;
			missionDescriptor.IsClanWarDuel = false;
			missionDescriptor.IsRevenge = revenge;
			missionDescriptor.IsWalledGarden = false;
			missionDescriptor.Ref = MissionDescriptor.CreateMissionRefFromBase(baseDesc);
			missionDescriptor.Ref.objective = ObjectiveType.KillBoss;
			missionDescriptor.Power = baseDesc.power;
			missionDescriptor.DroneRef = null;
			missionDescriptor.enemyEffects = new List<GameplayEffect>();
			missionDescriptor.playerEffects = new List<GameplayEffect>();
			missionDescriptor.AddPersonalContributionEffects(missionDescriptor.personalContributionLevel, false);
			missionDescriptor.AddClanPerksEffects(missionDescriptor.clanLevel, false);
			missionDescriptor.AddPersonalContributionEffects(opponentPersonalContributionLevel, true);
			missionDescriptor.AddClanPerksEffects(opponentClanLevel, true);
			return missionDescriptor;
		}
    
		/// <summary>
		/// IsRevenge is always false here, and trap data is stored alongside the usual duel setup.
		/// </summary>
		public static MissionDescriptor CreateClanWarsDuel(BaseDescriptor baseDesc, string opponentSkin, long sniperPower, long assaultPower, SupportDroneData64 droneData, List<SupportDroneWeaponData64> droneWeaponsData, Dictionary<string, int> trapsLevels, HashSet<string> activatedTraps, HashSet<string> deactivatedTraps, int opponentClanLevel, int opponentPersonalContributionLevel)
		{
			MissionDescriptor missionDescriptor = new MissionDescriptor();
			missionDescriptor.pvpBossData = MissionDescriptor.GetBossData(baseDesc, sniperPower, assaultPower, droneData, droneWeaponsData);
			missionDescriptor.enemyTrapsLevels = trapsLevels;
			missionDescriptor.activatedTraps = activatedTraps;
			missionDescriptor.deactivatedTraps = deactivatedTraps;
			missionDescriptor.OpponentSkinId = opponentSkin;
			missionDescriptor.IsPVP = false;
			missionDescriptor.IsChallenge = false;
			missionDescriptor.IsRevenge = false;
			missionDescriptor.IsWalledGarden = false;
			missionDescriptor.IsClanWarDuel = true;
			missionDescriptor.Ref = MissionDescriptor.CreateMissionRefFromBase(baseDesc);
			missionDescriptor.Ref.objective = ObjectiveType.KillBoss;
			missionDescriptor.Power = baseDesc.power;
			missionDescriptor.DroneRef = null;
			missionDescriptor.enemyEffects = new List<GameplayEffect>();
			missionDescriptor.playerEffects = new List<GameplayEffect>();
			missionDescriptor.AddPersonalContributionEffects(missionDescriptor.personalContributionLevel, false);
			missionDescriptor.AddClanPerksEffects(missionDescriptor.clanLevel, false);
			missionDescriptor.AddPersonalContributionEffects(opponentPersonalContributionLevel, true);
			missionDescriptor.AddClanPerksEffects(opponentClanLevel, true);
			// A trap adds effects only if it is both activated and has a level entry. With
			// activated {a, b} and levels {a: 2}, only a's effects are added, at level 2.
			// deactivatedTraps is only stored.
			if (trapsLevels != null && activatedTraps != null)
			{
				foreach (string current in activatedTraps)
				{
					if (!trapsLevels.ContainsKey(current))
					{
						continue;
					}
					missionDescriptor.AddTrapEffects(current, trapsLevels[current]);
				}
			}
			return missionDescriptor;
		}
    
		/// <summary>
		/// Takes no drone data, overwrites the synthesized Ref's id with ID and adds no opponent
		/// effects. enemyEffects is never created, so it stays null.
		/// </summary>
		public static MissionDescriptor CreatePVPWalledGarden(BaseDescriptor baseDesc, string opponentSkin, long sniperPower, long assaultPower, string ID)
		{
			MissionDescriptor missionDescriptor = new MissionDescriptor();
			missionDescriptor.pvpBossData = MissionDescriptor.GetBossData(baseDesc, sniperPower, assaultPower, null, null);
			missionDescriptor.OpponentSkinId = opponentSkin;
			missionDescriptor.IsPVP = true;
			missionDescriptor.IsRevenge = false;
			missionDescriptor.IsWalledGarden = true;
			missionDescriptor.IsChallenge = false;
			missionDescriptor.IsClanWarDuel = false;
			missionDescriptor.Ref = MissionDescriptor.CreateMissionRefFromBase(baseDesc);
			missionDescriptor.Ref.objective = ObjectiveType.KillBoss;
			missionDescriptor.Ref.id = ID;
			missionDescriptor.DroneRef = null;
			missionDescriptor.playerEffects = new List<GameplayEffect>();
			missionDescriptor.AddPersonalContributionEffects(missionDescriptor.personalContributionLevel, false);
			missionDescriptor.AddClanPerksEffects(missionDescriptor.clanLevel, false);
			// These overwrite the ai and sentry levels that CreateMissionRefFromBase copied from
			// the base, so the current walled-garden bot decides enemy strength.
			PVPWalledGardenBotRef currentWalledGardenBot = Env.play.rules.GetCurrentWalledGardenBot();
			missionDescriptor.Ref.ai_level = currentWalledGardenBot.ai_level;
			missionDescriptor.Ref.sentry_gun_level = currentWalledGardenBot.sentry_gun_level;
			missionDescriptor.Power = baseDesc.power;
			return missionDescriptor;
		}
		public string OpponentSkinId
		{
			get;
			private set;
		}
		public bool IsWalledGarden
		{
			get;
			private set;
		}
		public bool IsPVP
		{
			get;
			private set;
		}
		public bool IsChallenge
		{
			get;
			private set;
		}
		public bool IsClanWarDuel
		{
			get;
			private set;
		}
		public bool IsRevenge
		{
			get;
			private set;
		}
		public bool IsWeaponTrial
		{
			get
			{
				return this.Ref.mission_type == MissionType.trial;
			}
		}
		public bool IsEndless
		{
			get;
			private set;
		}
		public long Power
		{
			get;
			private set;
		}
		public PVPBossData pvpBossData
		{
			get;
			private set;
		}
		public MissionRef Ref
		{
			get;
			private set;
		}
		public List<GameplayEffect> playerEffects
		{
			get;
			private set;
		}
		public List<GameplayEffect> enemyEffects
		{
			get;
			private set;
		}
		public Dictionary<string, int> enemyTrapsLevels
		{
			get;
			private set;
		}
		public HashSet<string> activatedTraps
		{
			get;
			private set;
		}
		public HashSet<string> deactivatedTraps
		{
			get;
			private set;
		}
		/// <summary>
		/// Set from outside; GetIntroCutsceneTag plays the mission's cutscene only when this equals
		/// Ref.unique_rooms_count.
		/// </summary>
		public int uniqueRoomsCount
		{
			get;
			set;
		}
		public TicketRef ticket { get; set; }
		/// <summary>
		/// Queried from the rules on every access, so the value can change between calls.
		/// </summary>
		public int personalContributionLevel
		{
			get
			{
				return Env.play.rules.GetPersonalRules().GetContributionLevelRef().level;
			}
		}
		public int clanLevel
		{
			get
			{
				return Env.clan.rules.GetClanLevel();
			}
		}
		public DroneRef DroneRef
		{
			get;
			private set;
		}
		/// <summary>
		/// All duel modes, walled garden included because it sets IsPVP, return fixed levels from
		/// Ref. Explosives reuse ai_level, and any other type gives -1. Other missions roll a
		/// random level on each call. Unity's integer Range excludes its upper bound, hence the +1:
		/// min 3, max 5 yields 3, 4 or 5.
		/// </summary>
		public int GetEnemyLevel(UpgradableType upgradableType)
		{
			if (this.IsPVP || this.IsChallenge || this.IsClanWarDuel)
			{
				switch (upgradableType)
				{
				case UpgradableType.ai:
					return this.Ref.ai_level;
				case UpgradableType.sentry_gun:
					return this.Ref.sentry_gun_level;
				case UpgradableType.explosives:
					return this.Ref.ai_level;
				default:
					return -1;
				}
			}
			return UnityEngine.Random.Range(this.Ref.enemies_level_min, this.Ref.enemies_level_max + 1);
		}
		/// <summary>
		/// Checks run in order: an endless mission with a ticket gets no cutscene. Clan-war duels
		/// get the traps cutscene, or empty if the reference has none. Otherwise the mission's own
		/// cutscene plays only when the room counts match.
		/// </summary>
		public string GetIntroCutsceneTag()
		{
			if (this.IsEndless && ticket != null)
			{
				return string.Empty;
			}
      if (this.trapsWasActivated)
			{
				return Env.play.reference.GetStringOrDefault("traps_intro_cutscene", string.Empty);
			}
      if (this.Ref != null && this.Ref.unique_rooms_count == this.uniqueRoomsCount)
			{
				return this.Ref.intro_cut_scene;
			}
			return string.Empty;
		}
    /// <summary>
    /// True for every clan-war duel, whether or not any trap was listed as activated.
    /// </summary>
    public bool trapsWasActivated
		{
			get
			{
				return this.IsClanWarDuel;
			}
		}
		/// <summary>
		/// For each boss class, FindLast takes the last guard in reference order whose power is at
		/// or below the given power. The result therefore depends on that list order. With sniper
		/// guards of power 100, 200 and 300 in order, power 250 picks 200. Power 50 matches none,
		/// so the first sniper guard, 100, is used.
		/// </summary>
		private static PVPBossData GetBossData(BaseDescriptor baseDescriptor, long sniperPower, long assaultPower, SupportDroneData64 droneData, List<SupportDroneWeaponData64> droneWeaponsData)
		{
			List<GuardRef> all = Env.play.reference.GetAll<GuardRef>();
			GuardRef guardRef = all.FindLast((GuardRef gr) => gr.enemyClass.Equals("sniper_boss_pvp") && gr.power <= sniperPower);
			GuardRef guardRef2 = all.FindLast((GuardRef gr) => gr.enemyClass.Equals("assault_boss_pvp") && gr.power <= assaultPower);
			if (guardRef == null)
			{
				guardRef = all.Find((GuardRef gr) => gr.enemyClass.Equals("sniper_boss_pvp"));
			}
			if (guardRef2 == null)
			{
				guardRef2 = all.Find((GuardRef gr) => gr.enemyClass.Equals("assault_boss_pvp"));
			}
			string[] guardRefIds = new string[]
			{
				guardRef.id,
				guardRef2.id
			};
			// Health comes from the base, and the ids are ordered sniper first, then assault.
			return new PVPBossData(baseDescriptor.player_health, guardRefIds, droneData, droneWeaponsData);
		}
		/// <summary>
		/// An empty id, an unknown trap or a trap without effects adds nothing. Each effect is
		/// added at the trap's level to playerEffects, since enemyEffect is false.
		/// </summary>
		private void AddTrapEffects(string trapId, int trapLevel)
		{
			if (string.IsNullOrEmpty(trapId))
			{
				return;
			}
			TrapRef trapRef = Env.play.reference.Find<TrapRef>(trapId);
			if (trapRef == null || trapRef.gameplayEffects == null)
			{
				return;
			}
			for (int i = 0; i < trapRef.gameplayEffects.Count; i++)
			{
				this.AddGameplayEffect(trapRef.gameplayEffects[i], trapLevel, false);
			}
		}
		/// <summary>
		/// The same effect id list serves both sides; only the level and the target list differ.
		/// Nothing is added when the list is empty or the level is not positive.
		/// </summary>
		private void AddPersonalContributionEffects(int level, bool enemyEffect)
		{
			List<string> gameplayEffectsFromContribution = (Env.play.rules.GetPersonalRules() as ClientPersonalRules).GetGameplayEffectsFromContribution();
			if (gameplayEffectsFromContribution.Count == 0 || level <= 0)
			{
				return;
			}
			for (int i = 0; i < gameplayEffectsFromContribution.Count; i++)
			{
				this.AddGameplayEffect(gameplayEffectsFromContribution[i], level, enemyEffect);
			}
		}
		/// <summary>
		/// Works like AddPersonalContributionEffects, but with the effect ids listed by the clan
		/// perks.
		/// </summary>
		private void AddClanPerksEffects(int level, bool enemyEffect)
		{
			List<string> gameplayEffectsFromPerks = Env.clan.rules.GetGameplayEffectsFromPerks();
			if (gameplayEffectsFromPerks.Count == 0 || level <= 0)
			{
				return;
			}
			for (int i = 0; i < gameplayEffectsFromPerks.Count; i++)
			{
				this.AddGameplayEffect(gameplayEffectsFromPerks[i], level, enemyEffect);
			}
		}
		/// <summary>
		/// Resolves the id through the reference. A null lookup result is dropped by the overload
		/// below.
		/// </summary>
		private void AddGameplayEffect(string effectId, int effectLevel, bool enemyEffect)
		{
			if (string.IsNullOrEmpty(effectId))
			{
				return;
			}
			GameplayEffectRef effect = Env.play.reference.Find<GameplayEffectRef>(effectId);
			this.AddGameplayEffect(effect, effectLevel, enemyEffect);
		}
		private void AddGameplayEffect(GameplayEffectRef effect, int effectLevel, bool enemyEffect)
		{
			if (effect == null)
			{
				return;
			}
			// The flag picks the target list. Whichever list it picks has to have been created by
			// the calling factory before this runs.
			List<GameplayEffect> list = (!enemyEffect) ? this.playerEffects : this.enemyEffects;
			list.Add(new GameplayEffect(effect, effectLevel));
		}
		/// <summary>
		/// Looks the room set up by the base's RoomSetId, then copies the base's ai and sentry
		/// levels into the new MissionRef.
		/// </summary>
		private static MissionRef CreateMissionRefFromBase(BaseDescriptor baseDesc)
		{
			BaseRoomSetRef baseRoomSetRef = Env.play.reference.Get<BaseRoomSetRef>(baseDesc.RoomSetId);
			MissionRef result = MissionDescriptor.CreateFromPVPData(baseRoomSetRef);
			result.ai_level = baseDesc.ai_level;
			result.sentry_gun_level = baseDesc.sentry_gun_level;
			return result;
		}
		private static MissionRef CreateMissionRefFromIds(List<string> roomIds)
		{
			return MissionDescriptor.CreateFromIDsData(roomIds);
		}
		/// <summary>
		/// Each room id becomes a RoomWaveSet with fixed weapon and item types. No intro cutscene
		/// is set, so GetIntroCutsceneTag's last check returns empty.
		/// </summary>
		private static MissionRef CreateFromIDsData(List<string> roomIds)
		{
			MissionRef missionRef = new MissionRef();
			missionRef.room_wave_sets = new List<RoomWaveSet>();
			using (List<string>.Enumerator enumerator = roomIds.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					string current = enumerator.Current;
					missionRef.room_wave_sets.Add(new RoomWaveSet(current, null, WeaponType.Assault, WeaponType.Energy, CountableItemType.knife, CountableItemType.sticky_grenade));
				}
			}
			return missionRef;
		}
		/// <summary>
		/// Assigns the room set's list object itself. Changes to room_wave_sets are therefore seen
		/// through baseRoomSet.roomSets too.
		/// </summary>
		private static MissionRef CreateFromPVPData(BaseRoomSetRef baseRoomSet)
		{
			MissionRef missionRef = new MissionRef();
			missionRef.room_wave_sets = baseRoomSet.roomSets;
			missionRef.intro_cut_scene = baseRoomSet.intro_cut_scene;
			return missionRef;
		}
	}
}
