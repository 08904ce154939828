using System.Collections.Generic;
using System;
using System.Linq;
using Zenmetor.AssetBundles;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Chapter: The top-level organizer of level units. Each chapter is made up
    /// of asset bundle packs.
    /// </summary>
    public class ChapterRef : EntityRef, IPackRef
    {
        /// <summary>
        /// Sort order of display.
        /// </summary>
        public int order;
        /// <summary>
        /// id of episode which chapter is part of.  Used by Missions Scene to display Episode Progress Panel
        /// </summary>
        public int episode_id;
        /// <summary>
        /// Localization ID of episode name.
        /// </summary>
        public string lid_episode;
        /// <summary>
        /// Localization ID of title to display for this chapter.
        /// </summary>
        public string lid_main_text;
        /// <summary>
        /// Localization ID of size description to display for this chapter.
        /// </summary>
        public string lid_size_text;
        /// <summary>
        /// Localization ID of content (left) description to display for this chapter.
        /// </summary>
        public string lid_content_text;
        /// <summary>
        /// Localization ID of badge (right) description to display for this chapter.
        /// </summary>
        public string lid_badge_text;
        /// <summary>
        /// Flag if the Chapter is obsolete and shouldn't be showed as available.
        /// </summary>
        public bool promo;
        /// <summary>
        /// Flag if the Chapter should be hidden in selection screens.
        /// </summary>
        public bool hidden;
        /// <summary>
        /// Date to unlock the chapter. This is a UTC date.
        /// </summary>
        public DateTime unlock_date_utc;
        /// <summary>
        /// Store item ID needed to unlock this chapter.
        /// </summary>
        public string unlock_store_item_id;
        /// <summary>
        /// Resource requried for chapter image.
        /// </summary>
        public string chapter_image_path;
        /// <summary>
        /// Path to resource required for chapter prefab.
        /// </summary>
        public string chapter_prefab_path;
        /// <summary>
        /// Path to resource required for chapter map prefab.
        /// </summary>
        public string chapter_map_prefab_path;
        /// <summary>
        /// Chapter name color representation in hex.
        /// </summary>
        public string name_color;
        /// <summary>
        /// Use only the enemy appearances assigned to this chapter.
        /// </summary>
        public bool use_only_assigned_enemies;

        /// <summary>
        /// Comma-separated pack ids. CachePacks treats a missing pack_id as no chapter packs.
        /// </summary>
        public string pack_id { get; set; }

        public string unlock_after_mission { get; set; }

        /// <summary>
        /// Gets the localization ID of the badge (right) description for this chapter.
        /// Uses an override if available.
        /// </summary>
        /// <returns>Localization ID of the badge (right) description for this chapter.</returns>
        public string Get_lid_badge_text()
        {
            // Every Get_ accessor goes through GetOverrideOrDefault with the field name as key, so
            // renaming a field here also changes the key it is looked up by.
            return GetOverrideOrDefault<string>("lid_badge_text", lid_badge_text);
        }

        /// <summary>
        /// Gets whether or not this chapter is obsolete and shouldn't be shown as available.
        /// Uses an override if available.
        /// </summary>
        /// <returns>Whether or not this chapter is obsolete on not.</returns>
        public bool Get_promo()
        {
            return GetOverrideOrDefault<bool>("promo", promo);
        }

        /// <summary>
        /// Gets whether or not this chapter should be hidden in selection screens.
        /// Uses an override if available.
        /// </summary>
        /// <returns>Whether or not this chapter should be hidden.</returns>
        public bool Get_hidden()
        {
            return GetOverrideOrDefault<bool>("hidden", hidden);
        }

        /// <summary>
        /// Gets the date & time (in UTC) to unlock this chapter.
        /// Uses an override if available.
        /// </summary>
        /// <returns>Date & time (in UTC) to unlock this chapter.</returns>
        public DateTime Get_unlock_date_utc()
        {
            return GetOverrideOrDefault<DateTime>("unlock_date_utc", unlock_date_utc);
        }

        /// <summary>
        /// Gets the store item ID needed to unlock this chapter.
        /// Uses an override if available.
        /// </summary>
        /// <returns>Store item ID of the id required to unlock this chapter.</returns>
        public string Get_unlock_store_item_id()
        {
            return GetOverrideOrDefault<string>("unlock_store_item_id", unlock_store_item_id);
        }

        /// <summary>
        /// Only forwards to the base. The pack list is built lazily on first read of packs, not
        /// here.
        /// </summary>
        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
        }

        /// <summary>
        /// List of the Pack ids that make up this Chapter.
        /// </summary>
        public List<string> packs
        {
            get
            {
                // The list is built once and never rebuilt. After reference data changes, the old
                // list stays.
                if (_packs == null) CachePacks();
                return _packs;
            }
        }
        private List<string> _packs;

        /// <summary>
        /// Gets the status of all the packs needed by this chapter.
        /// </summary>
        /// <returns>The status.</returns>
        public DLC.AssetBundlePack.Status GetStatus()
        {
            // Status covers the whole list, including base packs and enemy, turret and drone packs
            // found through the rooms.
            return DLCDownloadManager.GetPacksStatus(packs);
        }

        /// <summary>
        /// Gets the errors of all the packs needed by this chapter.
        /// </summary>
        /// <returns>The errors.</returns>
        public List<IndexInfo.Error> GetErrors()
        {
            return DLCDownloadManager.GetPacksErrorState(packs);
        }

        /// <summary>
        /// Refreshes all references.  Walks through the chapter and determines the required packs.
        /// </summary>
        private void CachePacks()
        {
            // The chapter's own packs come first. The HashSet drops duplicates, but an empty entry
            // such as "a,,b" stays in the set.
            var neededPacks = new HashSet<string>((pack_id ?? "").Split(",".ToCharArray()));
            
            // Find all missions that belong to this chapter.
            
            var missionRefs = reference.GetAll<MissionRef>().Where(m => m.chapter_id == this.id && !m.extra_dlc && !m.hidden && !(m is PVPWalledGardenBotRef));
            
            foreach (var mission in missionRefs) {
                if (string.IsNullOrEmpty(mission.pack_id))
                    continue;
                
                foreach (var pId in mission.pack_id.Split(",".ToCharArray())) {
                    if (!string.IsNullOrEmpty(pId) && !neededPacks.Contains(pId)) {
                        neededPacks.Add(pId);
                    }
                }
            }
            
            // The deferred query is enumerated again here. Each room is visited once even if
            // several missions use it.
            var mesh_ids = missionRefs.SelectMany(m => m.room_wave_sets.Select(r => r.Room)).Distinct();
            
            var dlc = Env.dlc.dlc;
            var enemyAppearanceRefs = reference.GetAll<EnemyAppearanceRef>();
            var turretAppearanceRefs = reference.GetAll<SentryGunAppearanceRef>();
            var droneAppearanceRefs = reference.GetAll<DroneAppearanceRef>();
            
            foreach (var meshID in mesh_ids) {
                var scenePackId = dlc.GetPackIdWithScene(meshID);
                if (!string.IsNullOrEmpty(scenePackId) && !neededPacks.Contains(scenePackId)) {
                    neededPacks.Add(scenePackId);
                }

                // The room is looked up by its mesh id. The code reads roomRef.nav_mesh below
                // without a null check, so every room in a wave set needs a RoomRef.
                RoomRef roomRef = reference.Get<RoomRef>(meshID);
                
                var meshEnemyPacks = new List<string>();
                foreach(EnemyAppearanceRef enemyAppearanceRef in enemyAppearanceRefs)
                {
                    // When set, enemy packs come only from appearances tagged with this chapter,
                    // whatever their navmesh. The same packs are added again for each room, and
                    // the set removes the repeats.
                    if(use_only_assigned_enemies)
                    {
                        if(enemyAppearanceRef.chapter_id == id )
                        {
							// A missing enemy pack_id is split as an empty string, and the empty
							// entry is skipped below.
							meshEnemyPacks.AddRange((enemyAppearanceRef.pack_id ?? "").Split(",".ToCharArray()));	
                        }                        
                    }
                    else 
                    {
                        // Otherwise an appearance tagged with a chapter must match this chapter,
                        // and also this room's navmesh if one is given. An untagged appearance
                        // matches on navmesh alone.
                        if( enemyAppearanceRef.chapter_id != null )
                        {    
                            if(enemyAppearanceRef.navmesh_id != null)
                            {                                            
                                if(enemyAppearanceRef.chapter_id == id && enemyAppearanceRef.navmesh_id == roomRef.nav_mesh)
                                {
                                    meshEnemyPacks.AddRange((enemyAppearanceRef.pack_id ?? "").Split(",".ToCharArray()));
                                }
                            }
                            else
                            {
                                if(enemyAppearanceRef.chapter_id == id)
                                {
                                    meshEnemyPacks.AddRange((enemyAppearanceRef.pack_id ?? "").Split(",".ToCharArray()));
                                }
                            }
                        }
                        else
                        {
                            if(enemyAppearanceRef.navmesh_id == roomRef.nav_mesh)
                            {    
                                meshEnemyPacks.AddRange((enemyAppearanceRef.pack_id ?? "").Split(",".ToCharArray()));
                            }
                        }
                    }
                }

                foreach(SentryGunAppearanceRef turretAppearanceRef in turretAppearanceRefs)
                {   
                    // Turrets and drones are matched only by navmesh. use_only_assigned_enemies
                    // has no effect on them.
                    if(turretAppearanceRef.navmesh_id == roomRef.nav_mesh)
                    {
                        if(!string.IsNullOrEmpty(turretAppearanceRef.pack_id))                        
                            meshEnemyPacks.AddRange(turretAppearanceRef.pack_id.Split(",".ToCharArray()));
                    }
                }

                foreach(DroneAppearanceRef droneAppearanceRef in droneAppearanceRefs)
                {   
                    if (droneAppearanceRef.navmesh_id == roomRef.nav_mesh)
                    {
                        if(!string.IsNullOrEmpty(droneAppearanceRef.pack_id))                                            
                            meshEnemyPacks.AddRange(droneAppearanceRef.pack_id.Split(",".ToCharArray()));
                    }
                }

                foreach (var pack in meshEnemyPacks) {
                    if(!string.IsNullOrEmpty(pack) && !neededPacks.Contains(pack))
                    {
                        neededPacks.Add(pack);
                    }
                }
            }
            
            // find the npu or scene packs and get their base packs, 50tc domes for example.
            foreach (var p in neededPacks.ToList())
            {
                var basePacks = dlc.GetBasePacksForPack(p);
                if (basePacks != null)
                {
                    basePacks.ForEach((b) => { neededPacks.Add(b); });
                }
            }
            
            // The order of the list follows HashSet enumeration and is not defined.
            _packs = neededPacks.ToList();
        }

        protected bool Equals(ChapterRef other)
        {
            // This compares _packs by reference, so two chapters with separately built pack lists
            // never count as equal. hidden is not compared.
            return string.Equals(unlock_after_mission, other.unlock_after_mission) && string.Equals(pack_id, other.pack_id) && Equals(_packs, other._packs) && use_only_assigned_enemies == other.use_only_assigned_enemies && string.Equals(name_color, other.name_color) && string.Equals(chapter_map_prefab_path, other.chapter_map_prefab_path) && string.Equals(chapter_prefab_path, other.chapter_prefab_path) && string.Equals(chapter_image_path, other.chapter_image_path) && string.Equals(unlock_store_item_id, other.unlock_store_item_id) && unlock_date_utc.Equals(other.unlock_date_utc) && promo == other.promo && string.Equals(lid_badge_text, other.lid_badge_text) && string.Equals(lid_content_text, other.lid_content_text) && string.Equals(lid_size_text, other.lid_size_text) && string.Equals(lid_main_text, other.lid_main_text) && string.Equals(lid_episode, other.lid_episode) && episode_id == other.episode_id && order == other.order;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ChapterRef) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = (unlock_after_mission != null ? unlock_after_mission.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (pack_id != null ? pack_id.GetHashCode() : 0);
                // Reading packs here can trigger CachePacks, and the list's hash is its reference.
                // The hash can therefore change once the cache is filled.
                hashCode = (hashCode*397) ^ (packs != null ? packs.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ use_only_assigned_enemies.GetHashCode();
                hashCode = (hashCode*397) ^ (name_color != null ? name_color.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (chapter_map_prefab_path != null ? chapter_map_prefab_path.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (chapter_prefab_path != null ? chapter_prefab_path.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (chapter_image_path != null ? chapter_image_path.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (unlock_store_item_id != null ? unlock_store_item_id.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ unlock_date_utc.GetHashCode();
                hashCode = (hashCode*397) ^ promo.GetHashCode();
                hashCode = (hashCode*397) ^ (lid_badge_text != null ? lid_badge_text.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (lid_content_text != null ? lid_content_text.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (lid_size_text != null ? lid_size_text.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (lid_main_text != null ? lid_main_text.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (lid_episode != null ? lid_episode.GetHashCode() : 0);
                // The multiply-then-XOR pattern with 397 mixes each field into the running hash.
                // Overflow wraps because of unchecked.
                hashCode = (hashCode*397) ^ episode_id;
                hashCode = (hashCode*397) ^ order;
                return hashCode;
            }
        }
    }
}
