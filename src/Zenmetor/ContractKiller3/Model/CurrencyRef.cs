/*
 * Describes a currency with a localization id and a money coefficient. The coefficient's getter
 * prefers an override over the stored value.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.Model
{
	public class CurrencyRef : EntityRef, IAlwaysAddableRef, ILocRef {

		public float money_coeff { get; set; }

		public float Get_money_coeff()
		{
			return GetOverrideOrDefault("money_coeff", money_coeff);
		}

		public string lid { get; set; }
	}
}
