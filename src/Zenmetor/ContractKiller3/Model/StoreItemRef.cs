/*
 * Store entry record. Almost every field has a Get_ method that returns the override for this id
 * and property name from the reference store, or else the field's own value, so callers should
 * read through these getters to see overrides. Refresh turns the overridable item id and recipe id
 * into the item and craftRecipe links, and parses visibility into visibilityType, falling back to
 * ALWAYS. Both the getters and Refresh need reference to be set first.
 */
using System;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3.Model
{
	public class StoreItemRef : SegmentatedEntityRef, ILocRef, IOverridableRef, IPackRef
	{
		public bool disable_auto_sorting;

		public string item_id;

		public string category_id;

		public int order;

		public int amount;

		public string lid_amounts;

		public string lid_info;

		public string lid_badge_text;

		public string lid_category_badge_text;

		public string badge_color;

		public string badge_text_color;

		public string category_badge_color;

		public string category_badge_text_color;

		public string lid_store_badge_text;

		public string lid_craft_badge_text;

		public string lid_box_badge_text;

		public int sale_order;

		public int sale_percent;

		/// <summary>
		/// Per-currency base prices. Each one is read through its Get_price_ getter, whose override
		/// key is the field name as written, for example "price_SC".
		/// </summary>
		public long price_SC;

		public long price_HC;

		public long price_TC;

		public long price_FC;

		/// <summary>
		/// Second price set per currency, with its own getters and override keys such as
		/// "new_price_SC".
		/// </summary>
		public long new_price_SC;

		public long new_price_HC;

		public long new_price_TC;

		public long new_price_FC;

		/// <summary>
		/// Per-currency level locks, followed by one general clan level lock and per-currency clan
		/// level locks. Each is read through its own getter.
		/// </summary>
		public int level_lock_SC;

		public int level_lock_HC;

		public int level_lock_TC;

		public int level_lock_FC;

		public int clan_level_lock;

		public int clan_level_lock_SC;

		public int clan_level_lock_HC;

		public int clan_level_lock_TC;

		public int clan_level_lock_FC;

		public string icon_large_path;

		public string icon_small_path;

		public bool hidden;

		public bool redirect_enabled;

		public bool redirect_to_campaign;

		public bool coming_soon;

		public string locked_by_chapter;

		public int timer;

		public string recipe_id;

		public int priority;

		public string visibility;

		/// <summary>
		/// Derived rather than read from an override: every Refresh overwrites it from
		/// Get_visibility, so a value assigned directly is lost on the next Refresh.
		/// </summary>
		public StoreItemVisibilityType visibilityType;

		public string iap_id;

		/// <summary>
		/// Starts at -1; nothing in this class changes it.
		/// </summary>
		public int inventoryIndex = -1;

		public StoreItemRef() : base()
		{
		}

		/// <summary>
		/// Refresh resolves this id, so overriding it changes which record item points to after the
		/// next Refresh.
		/// </summary>
		public string Get_item_id()
		{
			return this.GetOverrideOrDefault("item_id", this.item_id);
		}

		public string Get_category_id()
		{
			return this.GetOverrideOrDefault("category_id", this.category_id);
		}

		public int Get_order()
		{
			return this.GetOverrideOrDefault("order", this.order);
		}

		public int Get_amount()
		{
			return this.GetOverrideOrDefault("amount", this.amount);
		}

		/// <summary>
		/// Auto-property for ILocRef. Get_lid can still replace its value through an override
		/// stored under "lid".
		/// </summary>
		public string lid { get; set; }

		public string Get_lid()
		{
			return this.GetOverrideOrDefault("lid", this.lid);
		}

		public string Get_lid_amounts()
		{
			return this.GetOverrideOrDefault("lid_amounts", this.lid_amounts);
		}

		public string Get_lid_info()
		{
			return this.GetOverrideOrDefault("lid_info", this.lid_info);
		}

		public string Get_lid_badge_text()
		{
			return this.GetOverrideOrDefault("lid_badge_text", this.lid_badge_text);
		}

		public string Get_lid_category_badge_text()
		{
			return this.GetOverrideOrDefault("lid_category_badge_text", this.lid_category_badge_text);
		}

		public string Get_badge_color()
		{
			return this.GetOverrideOrDefault("badge_color", this.badge_color);
		}

		public string Get_badge_text_color()
		{
			return this.GetOverrideOrDefault("badge_text_color", this.badge_text_color);
		}

		public string Get_category_badge_color()
		{
			return this.GetOverrideOrDefault("category_badge_color", this.category_badge_color);
		}

		public string Get_category_badge_text_color()
		{
			return this.GetOverrideOrDefault("category_badge_text_color", this.category_badge_text_color);
		}

		public string Get_lid_store_badge_text()
		{
			return this.GetOverrideOrDefault("lid_store_badge_text", this.lid_store_badge_text);
		}

		public string Get_lid_craft_badge_text()
		{
			return this.GetOverrideOrDefault("lid_craft_badge_text", this.lid_craft_badge_text);
		}

		public string Get_lid_box_badge_text()
		{
			return this.GetOverrideOrDefault("lid_box_badge_text", this.lid_box_badge_text);
		}

		public int Get_sale_order()
		{
			return this.GetOverrideOrDefault("sale_order", this.sale_order);
		}

		public int Get_sale_percent()
		{
			return this.GetOverrideOrDefault("sale_percent", this.sale_percent);
		}

		/// <summary>
		/// Reads the override stored under the literal key "price_SC", or else falls back to the
		/// field.
		/// </summary>
		public long Get_price_SC()
		{
			return this.GetOverrideOrDefault("price_SC", this.price_SC);
		}

		public long Get_price_HC()
		{
			return this.GetOverrideOrDefault("price_HC", this.price_HC);
		}

		public long Get_price_TC()
		{
			return this.GetOverrideOrDefault("price_TC", this.price_TC);
		}

		public long Get_price_FC()
		{
			return this.GetOverrideOrDefault("price_FC", this.price_FC);
		}

		public long Get_new_price_SC()
		{
			return this.GetOverrideOrDefault("new_price_SC", this.new_price_SC);
		}

		public long Get_new_price_HC()
		{
			return this.GetOverrideOrDefault("new_price_HC", this.new_price_HC);
		}

		public long Get_new_price_TC()
		{
			return this.GetOverrideOrDefault("new_price_TC", this.new_price_TC);
		}

		public long Get_new_price_FC()
		{
			return this.GetOverrideOrDefault("new_price_FC", this.new_price_FC);
		}

		public int Get_level_lock_SC()
		{
			return this.GetOverrideOrDefault("level_lock_SC", this.level_lock_SC);
		}

		public int Get_level_lock_HC()
		{
			return this.GetOverrideOrDefault("level_lock_HC", this.level_lock_HC);
		}

		public int Get_level_lock_TC()
		{
			return this.GetOverrideOrDefault("level_lock_TC", this.level_lock_TC);
		}

		public int Get_level_lock_FC()
		{
			return this.GetOverrideOrDefault("level_lock_FC", this.level_lock_FC);
		}

		public int Get_clan_level_lock()
		{
			return this.GetOverrideOrDefault("clan_level_lock", this.clan_level_lock);
		}

		public int Get_clan_level_lock_SC()
		{
			return this.GetOverrideOrDefault("clan_level_lock_SC", this.clan_level_lock_SC);
		}

		public int Get_clan_level_lock_HC()
		{
			return this.GetOverrideOrDefault("clan_level_lock_HC", this.clan_level_lock_HC);
		}

		public int Get_clan_level_lock_TC()
		{
			return this.GetOverrideOrDefault("clan_level_lock_TC", this.clan_level_lock_TC);
		}

		public int Get_clan_level_lock_FC()
		{
			return this.GetOverrideOrDefault("clan_level_lock_FC", this.clan_level_lock_FC);
		}

		public string Get_icon_large_path()
		{
			return this.GetOverrideOrDefault("icon_large_path", this.icon_large_path);
		}

		public string Get_icon_small_path()
		{
			return this.GetOverrideOrDefault("icon_small_path", this.icon_small_path);
		}

		/// <summary>
		/// Auto-property for IPackRef; Get_pack_id applies an override stored under "pack_id".
		/// </summary>
		public string pack_id { get; set; }

		public string Get_pack_id()
		{
			return this.GetOverrideOrDefault("pack_id", this.pack_id);
		}

		/// <summary>
		/// Auto-property with no backing field of the same kind; it can be overridden under
		/// "icon_pack_id".
		/// </summary>
		public string icon_pack_id { get; set; }

		public string Get_icon_pack_id()
		{
			return this.GetOverrideOrDefault("icon_pack_id", this.icon_pack_id);
		}

		public bool Get_hidden()
		{
			return this.GetOverrideOrDefault("hidden", this.hidden);
		}

		public bool Get_redirect_enabled()
		{
			return this.GetOverrideOrDefault("redirect_enabled", this.redirect_enabled);
		}

		public bool Get_redirect_to_campaign()
		{
			return this.GetOverrideOrDefault("redirect_to_campaign", this.redirect_to_campaign);
		}

		public bool Get_coming_soon()
		{
			return this.GetOverrideOrDefault("coming_soon", this.coming_soon);
		}

		public string Get_locked_by_chapter()
		{
			return this.GetOverrideOrDefault("locked_by_chapter", this.locked_by_chapter);
		}

		public int Get_timer()
		{
			return this.GetOverrideOrDefault("timer", this.timer);
		}

		/// <summary>
		/// CraftPartRef.linkedStoreItems also calls this getter. An overridden recipe therefore
		/// changes which parts link to this item once that part's cache is cleared.
		/// </summary>
		public string Get_recipe_id()
		{
			return this.GetOverrideOrDefault("recipe_id", this.recipe_id);
		}

		public int Get_priority()
		{
			return this.GetOverrideOrDefault("priority", this.priority);
		}

		/// <summary>
		/// When not empty, the text must be an exact StoreItemVisibilityType name or numeric value,
		/// because Refresh parses it with Enum.Parse.
		/// </summary>
		public string Get_visibility()
		{
			return this.GetOverrideOrDefault("visibility", this.visibility);
		}

		public string Get_iap_id()
		{
			return this.GetOverrideOrDefault("iap_id", this.iap_id);
		}

		/// <summary>
		/// Adds nothing to the base; item and craftRecipe are set by Refresh, not here.
		/// </summary>
		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
		}

		public override void Refresh()
		{
			// The base runs first, and only then are this record's links rebuilt from the current
			// overrides.
			base.Refresh();
			string itemId = this.Get_item_id();
			
			// Stored as a general EntityRef, so callers test its concrete type, as CraftPartRef
			// does with PlayerWeaponRef and PlayerBodySkinRef.
			this.item = this.reference.Get<EntityRef>(itemId);
			string recipeId = this.Get_recipe_id();
			// A null or empty recipe id gives a null craftRecipe instead of a lookup.
			this.craftRecipe = (string.IsNullOrEmpty(recipeId) ? null : this.reference.Get<CraftRecipeRef>(recipeId));
			string visibilityString = this.Get_visibility();
			// For example, "" or null gives ALWAYS, while an unknown name throws ArgumentException
			// from Enum.Parse.
			if (!string.IsNullOrEmpty(visibilityString))
			{
				this.visibilityType = (StoreItemVisibilityType)Enum.Parse(typeof(StoreItemVisibilityType), visibilityString);
			}
			else
			{
				this.visibilityType = StoreItemVisibilityType.ALWAYS;
			}
		}

		/// <summary>
		/// Set only by Refresh; null when there is no recipe id.
		/// </summary>
		public CraftRecipeRef craftRecipe { get; private set; }

		/// <summary>
		/// Set only by Refresh; stays null until Refresh has run once.
		/// </summary>
		public EntityRef item { get; private set; }
	}
}
