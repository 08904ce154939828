/*
 * Evolve step record. Its item count and its three prices are read through getters that return an
 * override for this id if one exists, or else the field value.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class EvolveRef : EntityRef, IOverridableRef
	{
		public int level;
		
		public int itemsCount;
		
		public long fc;
		
		public long sc;
		
		public long hc;
		
		public EvolveRef() : base()
		{
		}
		
		public int Get_itemsCount()
		{
			return this.GetOverrideOrDefault("itemsCount", this.itemsCount);
		}
		
		public long Get_price_SC()
		{
			return this.GetOverrideOrDefault("sc", this.sc);
		}
		
		public long Get_price_HC()
		{
			return this.GetOverrideOrDefault("hc", this.hc);
		}
		
		public long Get_price_FC()
		{
			return this.GetOverrideOrDefault("fc", this.fc);
		}
		
		/// <summary>
		/// Empty: this record has no derived data to rebuild.
		/// </summary>
		public void Refresh()
		{
			
		}
	}
}
