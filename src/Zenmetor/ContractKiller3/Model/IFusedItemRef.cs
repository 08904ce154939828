namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// Experience an item gives when fused into a support drone or a drone weapon.
    /// </summary>
    public interface IFusedItemRef{
        long fusion_value_for_drone { get; set; }
        long fusion_value_for_drone_weapon { get; set; }
    }
}
