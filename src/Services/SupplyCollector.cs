/*
 * Tracks the player's regenerating supply between collections, recomputing it from server time
 * with the cached generation rate, cap and vault capacity. StartUp seeds the count from saved
 * player data and caches base values through UpdateBaseDescriptor, which must run again when the
 * equipped base changes. Outside active gameplay, a once-per-second tick recomputes the count once
 * enough time has passed for a new unit and announces changes through MessageSupplyChanged.
 * Updates pause while a collection is awaited or in progress, while the supply is full, and
 * without valid server time.
 */
using Zenmetor.ContractKiller3;

namespace Services
{
    public class SupplyCollector : Service
    {
        // Supply vars
        private double _suppliedCheckedCount = 0;
        private float _timeFromLastCheck = 0;
        private bool _waitCollect = false;
        private double _cachedGenerationSpeed;
        private double _cachedGenerationCap;
        private double _cachedVaultCap;

        // Timer for not often check supply
        private DoRarely _rarely = new DoRarely();
        private BaseDescriptor _baseDescriptor;
        /// <summary>
        /// Seconds per generated unit, set in UpdateBaseDescriptor; e.g. 120 per hour gives 30
        /// seconds.
        /// </summary>
        private float _timeBoard = 1f;

        // Public
        public double collectedCount { get { return _suppliedCheckedCount; } }
        public float supplyPercent { get { return (float)_suppliedCheckedCount / (float)_cachedGenerationCap; } }
        public double supplyRestoreSpeed { get { return _baseDescriptor.tc_generation_per_hour; } }
        public double supplyCap { get { return _cachedGenerationCap; } }
        public double maxVaultForSupply { get { return _cachedVaultCap; } }
        public bool full { get { return _suppliedCheckedCount >= _cachedGenerationCap; } }
        public bool isVaultFull { get { return _cachedVaultCap <= Env.play.rules.gameState.Inventory.ThirdCurrency; } }
        /// <summary>
        /// True only when there is some supply and the vault still has room for the third currency.
        /// </summary>
        public bool canCollect { get { return _suppliedCheckedCount > 0 && _cachedVaultCap > Env.play.rules.gameState.Inventory.ThirdCurrency; } }


        public override void StartUp()
        {
            base.StartUp();
            _suppliedCheckedCount = Env.play.rules.gameState.PlayerData.SupplyCountNew;
            UpdateBaseDescriptor();
        }

        /// <summary>
        /// Use this to shut down the service for release
        /// </summary>
        public override void ShutDown()
        {
            base.ShutDown();
        }

        /// <summary>
        /// Called every frame for game logic
        /// </summary>
        public override void Update() 
        {
            // Returns before base.Update, so nothing in this service runs during active gameplay.
            if (GameplayController.isGameplayActive)
            {
                return;
            }

            base.Update();
            if (!SkipUpdate() && _rarely.DoEvery(1f))
            {
                UpdateSupply();
            }
            _timeFromLastCheck += Env.realTime.Delta;
        }

        public override void OnApplicationPause(bool pause)
        {
            base.OnApplicationPause(pause);
            if (!pause)
            {
                // On resume, the maximum value makes the next tick recompute at once.
                _timeFromLastCheck = float.MaxValue; // Update all
            }
        }

        private bool SkipUpdate()
        {
            if (_waitCollect)
            {
                return true;
            }
            if (Env.play.collectingSupplyInProcess)
            {
                return true;
            }
            if (GameplayController.Present)
            {
                return true;
            }
            if (full)
            {
                return true;
            }
            if (!Env.serverTime.HasValidServerTime)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Recomputes only after more than one unit's worth of seconds has elapsed. The counter is
        /// then set to the seconds since the last collection rather than to zero, so once that
        /// exceeds _timeBoard, every following tick recomputes.
        /// </summary>
        private void UpdateSupply()
        {
            if (_timeFromLastCheck > _timeBoard)
            {
                double newSupplyCount = Env.play.rules.GetAvailableSupply(Env.serverTime.UtcNow, _cachedGenerationSpeed, _cachedGenerationCap);
                if (newSupplyCount != _suppliedCheckedCount)
                {
                    _suppliedCheckedCount = newSupplyCount;
                    GameMessenger.Get<MessageSupplyChanged>().Send();
                }
                _timeFromLastCheck = (float)(Env.serverTime.UtcNow - Env.play.rules.gameState.PlayerData.LastTimeOfCollectSupply).TotalSeconds;
            }
        }

        public void PauseServiceOnWaitingCollect()
        {
            _waitCollect = true;
        }

        /// <summary>
        /// Ends the wait set by PauseServiceOnWaitingCollect, reloads the count from saved player
        /// data and forces a recompute on the next eligible tick.
        /// </summary>
        public void Collect()
        {
            _waitCollect = false;
            UpdateSupplyCount();
            GameMessenger.Get<MessageSupplyChanged>().Send();
        }

        public void UpdateBaseDescriptor()
        {
            _baseDescriptor = Env.play.GetEquippedBaseDescriptor();
            UpdateSupplyCount();
            // With zero generation per hour this value is infinite, and UpdateSupply then never
            // recomputes.
            _timeBoard = (float)(3600d / _baseDescriptor.tc_generation_per_hour);

            // Cache once for better performance
            _cachedGenerationCap = Env.play.rules.GetSupplyCap();
            _cachedGenerationSpeed = Env.play.rules.GetSupplyGenerationSpeed();
            _cachedVaultCap = _baseDescriptor.vault_cap;
            
            GameMessenger.Get<MessageBaseUpgraded>().Send();
        }

        public void UpdateSupplyCount()
        {
            _suppliedCheckedCount = Env.play.rules.gameState.PlayerData.SupplyCountNew;
            // float.MaxValue forces the next UpdateSupply call to recompute.
            _timeFromLastCheck = float.MaxValue;
        }
    }
}
