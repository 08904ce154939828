/*
 * Receives notifications when play rules change the player: items added, set or equipped, currency
 * totals, experience, PvP win points, power values and trap levels. The currency and power
 * callbacks pass a value named as a new total. The experience and win-point callbacks pass an
 * amount named as added. OnDronePowerChanged passes nothing.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server{
    public interface IPlayRulesCallbackReceiver{
        void OnAddCountable(string itemId);
        void OnAddWeapon(string itemId);
        void OnAddBodySkin(string itemId);
        void OnSetSupportDrone(string itemId);
        void OnAddSupportDroneWeapon(string itemId);
        void OnEquipItem(string itemId);
        void OnCurrencyAmountChanged(CountableItemType currency, long newAmount);
        void OnAddWatchdogItem(string itemId);
        void OnExperienceChanged(int expAdded);
        void OnPVPWinPointsChanged(int vpAdded);
        void OnAttackPowerChanged(long power);
        void OnBasePowerChanged(long power, RoomWaveSet.RoomSetType roomSetType);
        void OnDronePowerChanged();
        void OnTrapLevelsChanged(System.Collections.Generic.Dictionary<string, int> newTrapLevels);
    }
}
