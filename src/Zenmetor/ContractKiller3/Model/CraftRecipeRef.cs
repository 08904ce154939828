/*
 * Recipe record whose ingredient list is rebuilt by Refresh from the convertedList text, which can
 * be overridden per id.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class CraftRecipeRef : EntityRef, IOverridableRef
	{
		public string convertedList;
		
		public List<Ingredient> ingredients = new List<Ingredient>();
		
		public CraftRecipeRef() : base()
		{
		}
		
		public void Refresh()
		{
			// Replaces the whole list, so earlier ingredients are discarded. The override lookup
			// goes through reference, so CacheReference must have run before this.
			this.ingredients = RefUtils.ReadAll<CraftRecipeRef.Ingredient>(this.Get_convertedList());
			this.ingredients.ForEach(delegate(CraftRecipeRef.Ingredient i)
			{
				CraftPartRef craftPartRef = this.reference.Get<CraftPartRef>(i.craftPartId);
			});
		}
		
		public string Get_convertedList()
		{
			return this.GetOverrideOrDefault("convertedList", this.convertedList);
		}
		
		/// <summary>
		/// One ingredient entry: the part id and how many of that part the recipe needs.
		/// </summary>
		public class Ingredient
		{
			public string craftPartId;
			
			public int amount;
			
			public Ingredient()
			{
			}
		}
	}
}
