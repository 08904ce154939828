/*
 * Watchdog record that is also marked with IAlwaysAddableRef and adds no data of its own.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class ShieldRef : WatchdogRef, IAlwaysAddableRef
    {
    }
}
