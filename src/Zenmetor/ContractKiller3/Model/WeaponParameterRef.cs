/*
 * Entity record that adds only the lid property required by ILocRef.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class WeaponParameterRef : EntityRef, ILocRef
    {
        public string lid { get; set; }
    }
}
