/*
 * Frees the menu texture atlas before gameplay and loads it again for the menu; both public
 * methods are coroutines the caller must run. Load fetches each entry of _unloadedInGamePlayAssets
 * by path and type. UnloadForGameplay passes those references to Resources.UnloadAsset after an
 * optional UI cache clear and frame waits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using UnityEngine;
using Logger = Zenmetor.Logger;

namespace Services {
    public class ResourcesManager : Service {
        public class Logger : LoggerSingleton<Logger> {
            public Logger() { SetLoggerName("ResourcesManager"); }
        }

        private readonly Dictionary<Type, string> _unloadedInGamePlayAssets = new Dictionary<Type, string>() {
            {typeof(Texture2D), "Atlases/AtlasMenu/AtlasMenu"},
        };

        public ResourcesManager() {
        }

        public IEnumerator UnloadForGameplay() {
            // Loading first gives object references, because Resources.UnloadAsset takes an object
            // rather than a path.
            List<UnityEngine.Object> objects = Load();

            if (Env.qualitySettings.Quality.currentQuality.cleanOnLevelLoad) {
                UIElement.manager.ClearCache(true);
                yield return new WaitForSeconds(0.3f);
            }

            yield return null;
            Unload(objects);
        }

        public IEnumerator PrepareForMenu() {
            // The returned list is ignored; the call only brings the atlas back into memory.
            Load();

            yield return new WaitForEndOfFrame();
        }

        private void Unload(List<UnityEngine.Object> objects) {
            foreach (UnityEngine.Object obj in objects) {
                Resources.UnloadAsset(obj);
            }
        }

        private List<UnityEngine.Object> Load() {
            List<UnityEngine.Object> loaded = new List<UnityEngine.Object>();
            foreach (var pair in _unloadedInGamePlayAssets) {
                UnityEngine.Object obj = Resources.Load(pair.Value, pair.Key);
                loaded.Add(obj);
            }

            return loaded;
        }
    }
}
