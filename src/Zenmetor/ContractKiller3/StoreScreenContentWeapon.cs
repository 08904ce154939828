/*
 * Fills a store detail panel for either a player weapon or a support drone weapon and keeps its
 * buttons in step with the inventory. OnActivate subscribes to two messages and builds the model
 * or icon and the stats for the weapon kind. It then sets craft progress, power, tier, buttons and
 * the special info block. OnRefresh redoes only the craft parts and buttons. Buy and craft actions
 * run inside PlayFlameEffect and then refresh the panel. OnDeactivate drops every subscription and
 * clears the model rotator, so activation and deactivation must come in pairs.
 */
namespace Zenmetor.ContractKiller3
{
    using Zenmetor.ContractKiller3.Game.Server;
    using Zenmetor.ContractKiller3.Model;
    using Zenmetor.Localization;
    using Zenmetor.UIAnimation;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// Leaderboard updates always trigger Refresh; watchdog expiry triggers it only for the item's
    /// chapter lock.
    /// </summary>
    public class StoreScreenContentWeapon : StoreScreenContent, Message.ISubscriber, MessageLeaderboardsUpdated.ISubscriber, MessageLocalWatchdogItemExpired.ISubscriber
    {
        public LabelLocalization ItemName;
        public LabelLocalization PowerLabelLocalization;
        public LabelLocalization MaxPowerLabelLocalization;
        public UILabel PowerLabel;
        public Color PowerColor;
        public Color UpgradedPowerColor;
        public GameObject TierPlate;
        public LabelLocalization TierLabel;
        public GameObject ParametersBlock;
        public List<WeaponParameterPlate> Parameters;
        public GameObject EquipButton;
        public GameObject EquippedPlate;
        public GameObject UpgradeButton;
        public GameObject CraftButton;
        public GameObject RedirectButton;
        public LabelLocalization RedirectButtonLabel;
        public LabelLocalization OrLabel;
        public LabelLocalization InfoLabel;
        public GameObject LockedPlate;
        public LabelLocalization LockedLabel;
        public Transform TopButtonPosition;
        public Transform BottomButtonPosition;
        public GameObject SpecialInfoBlock;
        public LabelLocalization SpecialInfoLabel;
        public UIWidget SpecialInfoBack;
        public Transform SpecialInfoIconOffset;
        public Transform CraftProgressOffset;
        public BaseWeaponPlate WeaponPlateForTypeIcons;
        public ItemStarsPlate Stars;
        public Transform IconContainer;
        public GameObject SupportDroneWeaponBlock;
        public UISlider CooldownProgressBar;
        public LabelLocalization CooldownLabel;
        public UISlider DamageProgressBar;
        public LabelLocalization DamageProgressBarLabel;
        public LabelLocalization DamageLabel;
        public LabelLocalization SupportDroneWeaponCount;
        public LabelLocalization SupportDroneWeaponXp;
        /// <summary>
        /// Chosen by UpdateButtons on every pass, reset to null first, and run by OnRedirect.
        /// </summary>
        private Action _redirect;
        /// <summary>
        /// Created once in Awake under CraftProgressOffset and re-initialized with the current item
        /// by UpdateCraftParts, so Awake must run before any refresh.
        /// </summary>
        private CraftProgressPlate _craftProgressPlate;
        
        /// <summary>
        /// Accepts player and drone weapons, but not while the store item is flagged as coming
        /// soon.
        /// </summary>
        public override bool IsForStoreItem(StoreItemRef storeItem)
        {
            return (((storeItem.item is PlayerWeaponRef) || (storeItem.item is SupportDroneWeaponRef)) && !storeItem.Get_coming_soon());
        }

        /// <summary>
        /// Model, power, tier and the special block are only rebuilt in OnActivate, so a refresh
        /// leaves them as they were.
        /// </summary>
        protected override void OnRefresh()
        {
            base.OnRefresh();
            this.UpdateCraftParts();
            this.UpdateButtons();
        }

        public void HideAllBuyButtons()
        {
            this.HideBuyButtons();
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // These subscriptions are undone by UnsubscribeFromAll in OnDeactivate; without that,
            // hidden content would keep refreshing.
            GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe(this);
            GameMessenger.Get<MessageLocalWatchdogItemExpired>().Subscribe(this);
            // Every item that is not a PlayerWeaponRef goes to the drone branch, which relies on
            // IsForStoreItem having admitted only these two kinds.
            if (this._item.item is PlayerWeaponRef)
            {
                this.InitAsPlayerWeapon(this._item.item as PlayerWeaponRef);
            }
            else
            {
                this.InitAsDroneWeapon(this._item.item as SupportDroneWeaponRef);
            }
            this.ItemName.nonLocalizedText = Env.play.GetLocalizedName(this._item);
            this.UpdateCraftParts();
            this.UpdatePower();
            this.UpdateTier();
            this.UpdateButtons();
            this.UpdateSpecialBlock();
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            // Clearing the rotator keeps this weapon's model from staying on screen after the
            // panel closes.
            GameMessenger.UnsubscribeFromAll(this);
            ModelRotator.Clear();
        }

        protected override Transform GetBuyButtonPosition()
        {
            // When buy buttons exist the bottom anchor is used; with zero buttons the top one is
            // used.
            return ((this._buyButtons.Count != 0) ? this.BottomButtonPosition : this.TopButtonPosition);
        }

        protected override void OnBuy(CountableItemType currency, long price)
        {
            // Buy is passed as the continuation that receives the chosen currency, price and
            // conversion flag.
            Env.play.TryToBuy(this._item, currency, price, true, new Action<StoreItemRef, CountableItemType, long, bool>(this.Buy));
        }

        protected void Buy(StoreItemRef storeItem, CountableItemType currency, long price, bool withConversion)
        {
            // The purchase, the equip and the refresh all happen inside the flame effect callback,
            // not at once.
            this.PlayFlameEffect(() =>
            {
                Env.play.BuyWeapon(storeItem, currency, price, withConversion);
                if (storeItem.item is SupportDroneWeaponRef)
                {
                    // The bought drone weapon is taken to be the last entry of the inventory list,
                    // so this relies on BuyWeapon adding it at the end.
                    List<SupportDroneWeaponData64> swList = Env.play.rules.gameState.Inventory.GetSupportDroneWeapons();
                    SupportDroneWeaponData64 lastSW = swList[swList.Count - 1];
                    // The panel is reopened on the new inventory instance, so equip and upgrade
                    // then act on its index rather than the catalogue entry.
                    this.OnReopenInvoked(Env.play.CreateStoreItemRefForInventorySDWeapon(lastSW, storeItem.item as SupportDroneWeaponRef));
                    // try to equip
                    this.EquipIfPossible(lastSW.Id, lastSW.Inventory_index);
                }
                else
                {
                    // Player weapons are equipped through the current item's id and inventory
                    // index.
                    this.EquipIfPossible();
                }
                // The panel is refreshed before the bought message goes out, and the message
                // carries the store item id and the currency id.
                this.Refresh();
                base.OnRefreshInvoked();
                GameMessenger.Get<MessageItemBought>().Send(storeItem.id, CountableItem.id(currency));
            });
        }

        protected override void Awake()
        {
            base.Awake();
            this.SpecialInfoBlock.GetComponent<UIAnimation>().SetSkipFrame(3);
            // UpdateCraftParts needs this plate, so it is made here before any activation.
            this._craftProgressPlate = CraftProgressPlate.Create(this.CraftProgressOffset);
        }

        /// <summary>
        /// Clears old icons, loads the rotating model with optional effect shaders, then fills four
        /// parameter plates chosen by weapon type.
        /// </summary>
        private void InitAsPlayerWeapon(PlayerWeaponRef weapon)
        {
            UnityExtensions.DestroyChildren(this.IconContainer);
            if (this.IsBundleContentAvailable())
            {
                // The callback gets the spawned model; no effect work is done when it is null or
                // the weapon has no effectRef.
                this.ModelRotator.Init(weapon.prefab_store, go => {
                    if (go != null && weapon.effectRef != null) {
                        Color effectColor = NGUIText.ParseColor(weapon.effect_color);

                        var renderers = go.GetComponentsInChildren<Renderer>(true);
                        var scopeRenderers = new List<Renderer>();
                        var modelRenderers = new List<Renderer>();

                        for (int i = 0; i < renderers.Length; i++) {
                            // excluding particle renderers
                            if (!renderers[i].materials[0].GetTag("Queue", false).Contains("Transparent")) {
                                // The name check ignores case, so a renderer named "Rifle_Scope"
                                // becomes "rifle_scope" and is sent to the scope list.
                                if (renderers[i].name.ToLower().Contains("scope")) {
                                    scopeRenderers.Add(renderers[i]);
                                } else {
                                    modelRenderers.Add(renderers[i]);
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(weapon.effectRef.scopeModelShader)) {
                            for (int i = 0; i < scopeRenderers.Count; i++) {
                                // The shared material is copied, so changing the shader and colour
                                // affects only this renderer instance and leaves the shared asset
                                // as it was.
                                var material = new Material(scopeRenderers[i].sharedMaterial);
                                material.shader = Shader.Find(weapon.effectRef.scopeModelShader);
                                material.SetColor("_EffectColor", effectColor);

                                // Each name/value pair from the effect reference is set as a float
                                // property on the new material.
                                foreach (var pair in weapon.effectRef.smShaderFloatParametersAndValues) {
                                    material.SetFloat(pair.Key, pair.Value);
                                }

                                scopeRenderers[i].material = material;
                            }
                        }

                        if (!string.IsNullOrEmpty(weapon.effectRef.modelShader)) {
                            for (int i = 0; i < modelRenderers.Count; i++) {
                                var material = new Material(modelRenderers[i].sharedMaterial);
                                material.shader = Shader.Find(weapon.effectRef.modelShader);
                                material.SetColor("_EffectColor", effectColor);

                                foreach (var pair in weapon.effectRef.mShaderFloatParametersAndValues) {
                                    material.SetFloat(pair.Key, pair.Value);
                                }

                                // Assigning .material gives each renderer its own material, so the
                                // effect stays on this model.
                                modelRenderers[i].material = material;
                            }
                        }

                        if (!string.IsNullOrEmpty(weapon.effectRef.smRotationBGObjects)) {
                            // Rotating background objects are placed under the model so they turn
                            // with it, and their transform is then reset relative to it.
                            var bgObjects = Utils.LoadAndInstantiate(weapon.effectRef.smRotationBGObjects);
                            bgObjects.PlaceUnder(go.transform);
                            bgObjects.transform.Reset();
                        }

                        if (!string.IsNullOrEmpty(weapon.effectRef.smStaticBGPrefab)) {
                            var staticBG = Utils.LoadAndInstantiate(weapon.effectRef.smStaticBGPrefab);
                            // The static background goes under StaticPivot so it stays still while
                            // the model rotates.
                            staticBG.PlaceUnder(this.ModelRotator.StaticPivot);
                            staticBG.transform.Reset();
                        }
                    }
                });
            }
            else
            {
                // With no bundle content the rotator is emptied, but it is still turned on below.
                this.ModelRotator.Clear();
            }
            this.ModelRotator.gameObject.SetActive(true);
            // flag is true when the weapon is owned. Unowned weapons get a new descriptor from the
            // id and the upgrades recorded in inventory, and owned ones use the player's
            // descriptor.
            bool flag = Env.play.rules.gameState.Inventory.HasWeapon(weapon.id);
            IReference reference = Env.play.reference;
            List<WeaponUpgradeRef> upgradesRef = InventoryUtils.GetUpgradesRef<WeaponUpgradeRef>(reference, Env.play.rules.gameState.Inventory.GetUpgrades(weapon.id));
            PlayerWeaponDescriptor descriptor = !flag ? new PlayerWeaponDescriptor(weapon.id, upgradesRef) : this.GetDescriptor();
            this.SupportDroneWeaponBlock.SetActive(false);
            this.ParametersBlock.SetActive(true);
            // Parameters needs at least four plates, and only the first plate is passed true. A
            // weapon type not listed here leaves the plates as they were.
            switch (weapon.Get_type())
            {
                case WeaponType.Assault:
                case WeaponType.Sniper:
                    this.Parameters[0].Init(descriptor, UpgradeType.weapon_parameter_damage, true);
                    this.Parameters[1].Init(descriptor, UpgradeType.weapon_parameter_fire_rate, false);
                    this.Parameters[2].Init(descriptor, UpgradeType.weapon_parameter_clip_size, false);
                    this.Parameters[3].Init(descriptor, UpgradeType.weapon_parameter_reload_time, false);
                    break;

                case WeaponType.Heavy:
                    this.Parameters[0].Init(descriptor, UpgradeType.weapon_parameter_damage, true);
                    this.Parameters[1].Init(descriptor, UpgradeType.weapon_parameter_fire_rate, false);
                    this.Parameters[2].Init(descriptor, UpgradeType.weapon_parameter_clip_size, false);
                    this.Parameters[3].Init(descriptor, UpgradeType.weapon_parameter_overheat_time, false);
                    break;

                case WeaponType.Energy:
                    this.Parameters[0].Init(descriptor, UpgradeType.weapon_parameter_damage_per_charge, true);
                    this.Parameters[1].Init(descriptor, UpgradeType.weapon_parameter_charges_per_second, false);
                    this.Parameters[2].Init(descriptor, UpgradeType.weapon_parameter_clip_size, false);
                    this.Parameters[3].Init(descriptor, UpgradeType.weapon_parameter_max_charges, false);
                    break;
            }
        }

        /// <summary>
        /// Shows a rotating model when prefab_store_model is set, otherwise a static store icon. It
        /// then fills the cooldown and damage bars and the count and XP rows for this inventory
        /// instance.
        /// </summary>
        private void InitAsDroneWeapon(SupportDroneWeaponRef weapon)
        {
            bool hasModel = !string.IsNullOrEmpty(weapon.prefab_store_model);
            UnityExtensions.DestroyChildren(this.IconContainer);
            if (this.IsBundleContentAvailable())
            {
                if (!hasModel)
                {
                    this.ModelRotator.Clear();
                    if (!string.IsNullOrEmpty(weapon.store_icon))
                    {
                        GameObject go = Utils.LoadAndInstantiate(weapon.store_icon);
                        go.PlaceUnder(this.IconContainer);
                    }
                }
                else
                {
                    this.ModelRotator.Init(weapon.prefab_store_model);
                }
            }
            else
            {
                this.ModelRotator.Clear();
            }
            // The rotator is shown only for weapons with a model, whether or not bundle content is
            // available.
            this.ModelRotator.gameObject.SetActive(hasModel);
            this.SupportDroneWeaponBlock.SetActive(true);
            this.ParametersBlock.SetActive(false);
            // The level is looked up for this instance's inventory index, so two copies of the
            // same weapon can show different stats.
            SupportDroneWeaponLevelRef upgradableLevel = Env.play.rules.GetCurrentUpgradableLevel<SupportDroneWeaponLevelRef>(weapon, this._item.inventoryIndex);
            // The bars are scaled by the largest cooldown among all store-available drone weapon
            // levels. For example, a cooldown of 5 against a maximum of 20 gives a value of 0.25.
            // LINQ Max throws if no level is available.
            float maxCooldown = ((IEnumerable<SupportDroneWeaponLevelRef>)Env.play.reference.GetAll<SupportDroneWeaponLevelRef>().FindAll((SupportDroneWeaponLevelRef wep) => {
                return Env.store.IsItemAvailable(wep);
            })).Max<SupportDroneWeaponLevelRef, float>((Func<SupportDroneWeaponLevelRef, float>)((SupportDroneWeaponLevelRef w) => {
                return ((w.cooldown));
            }));
            this.CooldownProgressBar.value = ((upgradableLevel.cooldown) / maxCooldown);
            this.CooldownLabel.nonLocalizedText = ((upgradableLevel.cooldown)).ToString();
            // Damage is scaled the same way: for example 150 against a maximum of 300 fills the
            // bar to 0.5.
            float maxDamage = ((IEnumerable<SupportDroneWeaponLevelRef>)Env.play.reference.GetAll<SupportDroneWeaponLevelRef>().FindAll((SupportDroneWeaponLevelRef wep) => {
                return Env.store.IsItemAvailable(wep);
            })).Max<SupportDroneWeaponLevelRef, float>((Func<SupportDroneWeaponLevelRef, float>)((SupportDroneWeaponLevelRef w) => {
                return ((w.damage));
            }));
            this.DamageProgressBar.value = upgradableLevel.damage / maxDamage;
            this.DamageProgressBarLabel.nonLocalizedText = UIUtil.GetLocalizedDamageParamName(weapon.weapon_type);
            this.DamageLabel.nonLocalizedText = UIUtil.ToShortString(upgradableLevel.damage);
            // With a count of zero or less, the whole parent rows for count and XP are hidden
            // instead of showing zero.
            long itemCount = Env.play.rules.GetUpgradableLevelItemCount(weapon, this._item.inventoryIndex);
            if (itemCount <= 0L)
            {
                this.SupportDroneWeaponCount.transform.parent.gameObject.SetActive(false);
                this.SupportDroneWeaponXp.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                this.SupportDroneWeaponCount.transform.parent.gameObject.SetActive(true);
                this.SupportDroneWeaponXp.transform.parent.gameObject.SetActive(true);
                long itemXP = Env.play.rules.GetUpgradableLevelItemXP(weapon, this._item.inventoryIndex);
                this.SupportDroneWeaponCount.nonLocalizedText = UIUtil.ToShortString(itemCount);
                this.SupportDroneWeaponXp.nonLocalizedText = UIUtil.ToShortString(itemXP);
            }
        }

        private void UpdateCraftParts()
        {
            this._craftProgressPlate.Init(this._item);
        }

        /// <summary>
        /// Drone weapons get power per inventory instance, and other items get it per catalogue
        /// item. The label turns UpgradedPowerColor when the instance is upgraded.
        /// </summary>
        private void UpdatePower()
        {
            if (this._item != null)
            {
                long num = 0L;
                if (this._item.item is SupportDroneWeaponRef)
                {
                    num = Env.play.GetShownPower(this._item.item as SupportDroneWeaponRef, this._item.inventoryIndex);
                }
                else
                {
                    num = Env.play.GetShownPower(this._item.item);
                }
                this.PowerLabel.color = !Env.play.IsWeaponUpgraded(this._item.item.id, this._item.inventoryIndex) ? this.PowerColor : this.UpgradedPowerColor;
                this.PowerLabelLocalization.nonLocalizedText = UIUtil.ToShortString(num);
                long maxPower = Env.play.GetMaxPower(this._item.item);
                this.MaxPowerLabelLocalization.nonLocalizedText = UIUtil.ToShortString(maxPower);
                bool flag = false;
                if (this._item.item is PlayerWeaponRef)
                {
                    this.WeaponPlateForTypeIcons.Init((this._item.item as PlayerWeaponRef).Get_type());
                    this.WeaponPlateForTypeIcons.gameObject.SetActive(true);
                    flag = true;
                }
                else
                {
                    this.WeaponPlateForTypeIcons.gameObject.SetActive(false);
                    flag = false;
                }
                this.Stars.SetCount(this._item.item);
                // The stars move to x 107.5 to make room for the weapon type icon and sit at -2.5
                // when that icon is hidden.
                this.Stars.transform.SetLocalX(!flag ? -2.5f : 107.5f);
            }
        }

        private void UpdateTier()
        {
            // With no item the tier is 0, which hides the plate, though the label is still
            // formatted.
            float tier = (this._item == null) ? ((float) 0) : ((float)Env.play.GetTier(this._item.item.id));
            this.TierPlate.SetActive(tier > 0);
            this.TierLabel.nonLocalizedText = Strings.GetStringFormat("LID_TIER", new object[] { tier });
        }

        /// <summary>
        /// The block shows only for player weapons that have a special text id and cannot be
        /// crafted. Drone weapons and a null item always hide it.
        /// </summary>
        private void UpdateSpecialBlock()
        {
            if ((this._item != null) && (this._item.item is PlayerWeaponRef))
            {
                PlayerWeaponRef item = this._item.item as PlayerWeaponRef;
                this.SpecialInfoBlock.SetActive(!string.IsNullOrEmpty(item.Get_lid_special()) && !Env.store.CanBeCrafted(this._item));
                if (this.SpecialInfoBlock.activeSelf)
                {
                    this.SpecialInfoLabel.nonLocalizedText = Strings.GetString(item.Get_lid_special());
                    // A missing back colour becomes fully transparent and a missing text colour
                    // becomes yellow.
                    this.SpecialInfoBack.color = !string.IsNullOrEmpty(item.Get_special_back_color()) ? NGUIText.ParseColor(item.Get_special_back_color()) : new Color(0f, 0f, 0f, 0f);
                    this.SpecialInfoIconOffset.DestroyChildren();
                    Color textColor = !string.IsNullOrEmpty(item.Get_special_text_color()) ? NGUIText.ParseColor(item.Get_special_text_color()) : Color.yellow;
                    bool flag = !string.IsNullOrEmpty(item.Get_icon_special());
                    // With a special icon the label moves right to -254 to leave room for it;
                    // without one it sits at -355.
                    this.SpecialInfoLabel.transform.SetLocalX(!flag ? -355 : -254);
                    this.SpecialInfoLabel.gameObject.GetComponent<UILabel>().color = textColor;
                    if (flag)
                    {
                        Transform transform = Utils.LoadAndInstantiate(item.Get_icon_special()).transform;
                        transform.parent = this.SpecialInfoIconOffset;
                        transform.Reset();
                        // Every widget inside the spawned icon is tinted with the text colour so
                        // the icon and text match.
                        Array.ForEach<UIWidget>(this.SpecialInfoIconOffset.gameObject.GetComponentsInChildren<UIWidget>(), delegate (UIWidget w) {
                            w.color = textColor;
                        });
                    }
                }
            }
            else
            {
                this.SpecialInfoBlock.SetActive(false);
            }
        }
        
        /// <summary>
        /// Chooses between redirect, locked plate and buy buttons in that order of priority, then
        /// sets the equip, upgrade, craft and "or" controls. If bundle content is missing,
        /// everything is disabled at the end.
        /// </summary>
        private void UpdateButtons()
        {
            string itemId = this._item.item.id;
            InventoryData inventory = Env.play.rules.gameState.Inventory;

            bool hasItem = inventory.HasItem(itemId, this._item.inventoryIndex);
            // Equipped state is only checked for owned items.
            bool isItemEquipped = hasItem && inventory.IsItemEquipped(itemId, this._item.inventoryIndex);

            bool canBeCrafted = Env.store.CanBeCrafted(this._item);
            // Ingredients are only checked when a recipe applies.
            bool isEnoughIngredients = canBeCrafted && Env.store.IsEnoughIngredients(this._item.craftRecipe);

            // Cleared first so OnRedirect never runs an action left over from an earlier state.
            this._redirect = null;
            bool isRedirectVisible = false;
            // Redirect is possible only for an unowned item that cannot be crafted right now and
            // that is craftable or has redirect enabled. GetRedirectInfo gives the visibility,
            // label text and action.
            if (!hasItem && !isEnoughIngredients) {
                if (canBeCrafted || this._item.Get_redirect_enabled()) {
                    string _;
                    isRedirectVisible = GetRedirectInfo(this._item, out _, out this._redirect);
                    this.RedirectButtonLabel.nonLocalizedText = _;
                }
            }

            this.RedirectButton.SetActive(isRedirectVisible);

            // The info text appears only for craftable items with no redirect, and it tells
            // whether all parts are gathered.
            if (!isRedirectVisible && canBeCrafted) {
                this.InfoLabel.nonLocalizedText = (!isEnoughIngredients) ? Strings.GetString("LID_CRAFT_PART_UNAVAILABLE") : Strings.GetString("LID_CRAFT_PART_ALL_PARTS_GATHERED_CRAFT_NOW");
            } else {
                this.InfoLabel.nonLocalizedText = string.Empty;
            }

            int unlockLevel = Env.play.GetUnlockLevel(this._item);
            int unlockClanLevel = Env.play.GetUnlockClanLevel(this._item);
            bool lockByLevel = unlockLevel > _level;
            bool lockByClanLevel = unlockClanLevel > _clanLevel;
            // Owning the item, a redirect or a recipe overrides level locks. For example, an
            // unlock level of 10 with _level 7 locks an unowned, non-craftable item.
            bool isLocked = !hasItem && (lockByLevel || lockByClanLevel) && !isRedirectVisible && !canBeCrafted;

            LockedPlate.SetActive(isLocked);

            if (isLocked) {
                // When both locks apply, the player level message wins over the clan one.
                if (lockByLevel) {
                    LockedLabel.nonLocalizedText = Strings.GetStringFormat("LID_LOCK_LEVEL", new object[] { unlockLevel });
                } else {
                    LockedLabel.nonLocalizedText = Strings.GetStringFormat("LID_CLAN_LOCK_LEVEL", new object[] { unlockClanLevel });
                }
                this.HideBuyButtons();
            } else if (Env.store.CanBeAdded(itemId, string.Empty) && !isRedirectVisible && !canBeCrafted) {
                this.GenerateBuyButtons();
            } else {
                this.HideBuyButtons();
            }
            bool equipActive = hasItem && !isItemEquipped;
            this.EquipButton.SetActive(equipActive);
            // The equip button is re-enabled every pass because HideAllControls may have disabled
            // it on an earlier refresh.
            this.SetButtonEnabled(this.EquipButton, true);
            this.EquippedPlate.SetActive(isItemEquipped);
            // Upgrade needs ownership and can be hidden by the tutorial flag.
            bool upgradeBtnVisible = hasItem && !TutorialProps.HideWeaponUpgrade;
            SetUpgradeButtonVisible(upgradeBtnVisible);
            this.CraftButton.SetActive(canBeCrafted);
            // A craftable item always shows the craft button, but it is only usable once all
            // ingredients are present.
            this.SetButtonEnabled(this.CraftButton, isEnoughIngredients);
            // "Or" appears only between exactly two buy buttons.
            this.OrLabel.gameObject.SetActive(this._buyButtons.Count == 2);
            // This must run last because it overrides the states set above.
            if (!this.IsBundleContentAvailable())
            {
                this.HideAllControls();
            }
        }

        protected override void HideBuyButtons()
        {
            // The override also hides the "or" label, so it never stays without its buttons.
            base.HideBuyButtons();
            this.OrLabel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Craft, equip and buy buttons are disabled but keep their visibility. Plates and the
        /// upgrade button are hidden, and the redirect button is left untouched.
        /// </summary>
        private void HideAllControls()
        {
            this.EquippedPlate.SetActive(false);
            this.LockedPlate.SetActive(false);
            this.SetUpgradeButtonVisible(false);
            this.SetButtonEnabled(this.CraftButton, false);
            this.SetButtonEnabled(this.EquipButton, false);
            this._buyButtons.ForEach(delegate (StoreBuyButton b) {
                b.SetEnabled(false);
            });
        }

        private void SetUpgradeButtonVisible(bool visible)
        {
            UpgradeButton.SetActive(visible);
        }

        private PlayerWeaponDescriptor GetDescriptor()
        {
            return Env.player.GetWeapon(this._item.item.id);
        }

        /// <summary>
        /// Returns true when a blocking dialog was shown, and player weapons always return false.
        /// The slot check comes before the level check. Both dialogs offer a jump to
        /// SupportDroneScreen, and "continue" does nothing.
        /// </summary>
        private bool TryShowCantEquipDialog()
        {
            if (this._item.item is SupportDroneWeaponRef)
            {
                SupportDroneWeaponRef dw = this._item.item as SupportDroneWeaponRef;
                if (!Env.play.rules.IsDroneWeaponSlotAvailable(dw.weapon_type))
                {
                    GirlStandardDialog.Create(Strings.GetString("LID_DRONE_WEAPON_SLOT_UNAVAILABLE_TITLE"),
                        Strings.GetString("LID_DRONE_WEAPON_SLOT_UNAVAILABLE_TEXT"),
                        Strings.GetString("LID_UPGRADE"),
                        () => {
                            ScreensManager.Instance.SwitchTo<SupportDroneScreen>(delegate (BaseScreen s) {
                                (s as SupportDroneScreen).Init();
                            });
                        },
                        Strings.GetString("LID_CONTINUE"),
                        () => { });
                    return true;
                }
                if (!Env.play.rules.CanSupportDroneWeaponBeEquipped(this._item.inventoryIndex))
                {
                    GirlStandardDialog.Create(Strings.GetString("LID_DRONE_WEAPON_TOO_HIGH_LEVEL_TITLE"),
                        Strings.GetString("LID_DRONE_WEAPON_TOO_HIGH_LEVEL_TEXT"),
                        Strings.GetString("LID_UPGRADE"),
                        () => {
                            ScreensManager.Instance.SwitchTo<SupportDroneScreen>(delegate (BaseScreen s) {
                                (s as SupportDroneScreen).Init();
                            });
                        },
                        Strings.GetString("LID_CONTINUE"),
                        () => { });
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A dialog stops the equip. Otherwise the panel and its parent are refreshed even when
        /// equipping did nothing.
        /// </summary>
        protected override void OnEquipPressed()
        {
            if (TryShowCantEquipDialog()) {
                return;
            }
            this.EquipIfPossible();
            this.Refresh();
            base.OnRefreshInvoked();
        }

        private void EquipIfPossible()
        {
            this.EquipIfPossible(this._item.item.id, this._item.inventoryIndex);
        }

        /// <summary>
        /// Does nothing when the store refuses the equip or bundle content is missing.
        /// </summary>
        private void EquipIfPossible(string item_id, int inventory_index)
        {
            bool canBeEquiped = Env.store.CanItemBeEquipped(item_id, inventory_index);
            if (canBeEquiped && this.IsBundleContentAvailable())
            {
                Env.play.EquipItem(item_id, inventory_index);
            }
        }
        
        /// <summary>
        /// Player weapons open UpgradesScreen with the owned descriptor, and drone weapons open
        /// SupportDroneWeaponScreen for this inventory instance. The values are copied into locals
        /// before the screen switch.
        /// </summary>
        public void OnUpgrade()
        {
            if (_item.item is PlayerWeaponRef)
            {
                PlayerWeaponDescriptor descriptor = GetDescriptor();
                Utils.FindObjectOfType<ScreensManager>().SwitchTo<UpgradesScreen>(delegate (BaseScreen s) {
                    (s as UpgradesScreen).Init(descriptor);
                });
            }
            else if (_item.item is SupportDroneWeaponRef)
            {
                SupportDroneWeaponRef supportDroneWeapon = _item.item as SupportDroneWeaponRef;
                int inventoryIndex = _item.inventoryIndex;
                ScreensManager.Instance.SwitchTo<SupportDroneWeaponScreen>(delegate (BaseScreen s) {
                    (s as SupportDroneWeaponScreen).Init(supportDroneWeapon, inventoryIndex);
                });
            }
        }

        /// <summary>
        /// Player weapons return to the store category for their weapon type instead of the store
        /// item's own category.
        /// </summary>
        protected override void OnCraftPressed()
        {
            if (_item.craftRecipe != null && Env.store.IsEnoughIngredients(_item.craftRecipe))
            {
                // The item is captured here so the store can select it again after the switch,
                // whatever _item holds by then.
                StoreItemRef sItem = _item;
                string categoryId = sItem.Get_category_id();
                if (sItem.item is PlayerWeaponRef)
                {
                    categoryId = Env.play.GetStoreCategoryForWeaponType(((PlayerWeaponRef)sItem.item).Get_type()).id;
                }
                this.PlayFlameEffect(delegate () {
                    Env.play.CraftItem(this._item);
                    // The first callback sets the default category before the switch, and the
                    // second selects the crafted item after the store updates.
                    ScreensManager.Instance.SwitchTo<StoreScreen>(delegate (BaseScreen s) {
                        StoreScreen.SetupAsDefault(categoryId);
                    }, delegate (BaseScreen s) {
                        (s as StoreScreen).SelectAfterUpdate(sItem.item.id);
                    });
                });
            }
        }

        public void OnRedirect()
        {
            LangUtils.InvokeEvent(this._redirect);
        }

        public void OnLeaderboardsUpdated()
        {
            Refresh();
        }
        
        public void OnLocalWatchdogItemExpired(string itemId)
        {
            // Only an expiry whose id matches this item's chapter lock causes a refresh.
            if (this._item != null && string.Equals(this._item.Get_locked_by_chapter(), itemId))
            {
                Refresh();
            }
        }
    }
}
