/*
 * Energy item record holding how much energy it restores.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class EnergyRef : EntityRef, IAlwaysAddableRef, ICountableRef
	{
        public int restored_energy_count;
    }
}
