/*
 * Reuses BigPlatesStoreScreen's behaviour unchanged under its own type, adding no members.
 */
namespace Zenmetor.ContractKiller3 {

    public class EquipmentStoreScreen: BigPlatesStoreScreen {
    }

}
