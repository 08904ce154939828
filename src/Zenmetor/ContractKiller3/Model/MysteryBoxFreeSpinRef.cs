/*
 * Record listing mystery box ids. It keeps the reference store in CacheReference and has an empty
 * Refresh.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class MysteryBoxFreeSpinRef : EntityRef, IAlwaysAddableRef, ICountableRef, IOverridableRef
	{
		public List<string> mystery_box_id;

		public MysteryBoxFreeSpinRef() : base()
		{

		}

		public virtual void Refresh()
		{

		}

		public override void CacheReference(IReference iReference)
		{
			// Sets reference directly instead of calling the base, which has the same effect as
			// EntityRef.CacheReference.
			this.reference = iReference;
		}
	}
}
