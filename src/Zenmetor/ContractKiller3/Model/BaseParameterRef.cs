/*
 * Entity record that adds only the lid property required by ILocRef.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class BaseParameterRef : EntityRef, ILocRef
    {
        public string lid { get; set; }
    }
}
