/*
 * Holds a combo level and its increase and decrease timings. When CacheReference runs, the combo
 * registers itself with the EndlessModeRef named by endlessModeId.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class ComboRef : EntityRef, ILocRef
	{
		public string endlessModeId;
		
		public int comboLevel;
		
		public float timeToIncrease;
		
		public float timeToDecrease;

		public ComboRef() : base()
		{
		}

		public string lid { get; set; }

		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
			EndlessModeRef endlessModeRef = iReference.Get<EndlessModeRef>(this.endlessModeId);
			// AddCombo re-sorts that mode's combo list by comboLevel, so the order in which combos
			// register does not matter.
			endlessModeRef.AddCombo(this);
		}
	}
}
