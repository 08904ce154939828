/*
 * Runs the store page for traps, used for store items whose item is a TrapRef and that are not
 * flagged coming soon. UpdateButtons compares the trap's level and count with its EvolveRef. It
 * either shows the stats for the current level through ShowInfo, or an old-versus-new comparison
 * with paid evolve buttons through ShowEvolving. The buy buttons are built from the EvolveRef
 * prices and from player and clan locks. Each button's handler calls Env.play.TryToBuy with Buy as
 * the callback, and Buy evolves the trap and refreshes. Icon textures switch shader depending on
 * whether any level is owned. Subscriptions and pack unloading follow activation, deactivation and
 * Clear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class StoreScreenContentTrap : StoreScreenContent, 
		Message.ISubscriber, 
		MessageLeaderboardsUpdated.ISubscriber, 
		MessageLocalWatchdogItemExpired.ISubscriber
	{
		public LabelLocalization ItemName;

		/// <summary>
		/// These blocks are shown only while the trap level is 0.
		/// </summary>
		public List<GameObject> HasNoTrapsBlocks;
		
		public GameObject LevelBlock;
		public LabelLocalization LevelLabel;
		public GameObject NewLevelBlock;
		public LabelLocalization NewLevelLabel;

		public Color NormalColor;
		public Color UpgradedColor;

		public GameObject NormalBlock;
		public LabelLocalization ChanceValueNormal;
		public LabelLocalization EffectValueNormal;
		public LabelLocalization EffectDescriptionNormal;

		public GameObject EvolvedBlock;
		public LabelLocalization ChanceValueEvolveOld;
		public LabelLocalization ChanceValueEvolveNew;
		public LabelLocalization EffectValueEvolveOld;
		public LabelLocalization EffectValueEvolveNew;
		public LabelLocalization EffectDescriptionEvolve;

		public LabelLocalization DescriptionLabel;

		public LabelLocalization OrLabel;

		public GameObject RedirectButton;
		public LabelLocalization RedirectButtonLabel;

		public Transform TopButtonPosition;
		public Transform BottomButtonPosition;

		public Transform TrapsCountProgressOffset;

		public GameObject MaxLevelBlock;
		public LabelLocalization MaxTrapsLabel;

		public Transform IconContainer;

		/// <summary>
		/// Always hidden on activation.
		/// </summary>
		public GameObject cheatButtons;

		/// <summary>
		/// Used on icon textures when the trap level is above 0; hasNoTrapsShader is used at level
		/// 0.
		/// </summary>
		public Shader normalColoredShader;
		public Shader hasNoTrapsShader;

		private Action _redirect;

		/// <summary>
		/// Created once in Awake under TrapsCountProgressOffset and re-initialised on each
		/// activation and refresh.
		/// </summary>
		private TrapsCountProgressPlate _trapsCountProgressPlate;

		public override bool IsForStoreItem(StoreItemRef storeItem)
		{
			return storeItem.item is TrapRef && !storeItem.Get_coming_soon();
		}

		protected override void OnRefresh()
		{
			base.OnRefresh();

			TrapsCountEvolveParts();
			UpdateButtons();
			UpdateTrapIconColor();
		}

		protected override void OnActivate()
		{
			base.OnActivate();

			GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe(this);
			GameMessenger.Get<MessageLocalWatchdogItemExpired>().Subscribe(this);

			TrapRef trap = _storeItem.item as TrapRef;

			ItemName.nonLocalizedText = Env.play.GetLocalizedName(this._storeItem);

			IconContainer.DestroyChildren();
			if (IsBundleContentAvailable())
			{
				GameObject icon = Utils.LoadAndInstantiate(trap.storeBannerPrefab);
				Utils.PlaceUnderAndApplyLayer(icon, this.IconContainer);

				// Shader state is applied right after instantiation, so a fresh icon matches the
				// owned level.
				UpdateTrapIconColor();
			}

			cheatButtons.SetActive(false);

			TrapsCountEvolveParts();

			UpdateButtons();
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();

			GameMessenger.UnsubscribeFromAll(this);
		}

		protected override void Clear(StoreItemRef nextItem)
		{
			base.Clear(nextItem);

			if (_storeItem == null)
			{
				return;
			}

			TrapRef trap = _storeItem.item as TrapRef;
			if (trap == null)
			{
				return;
			}

			// With no next item, the pack is left loaded.
			if (nextItem == null)
			{
				return;
			}

			if (nextItem.item.id == trap.id)
			{
				return;
			}

			if (nextItem.item is IPackRef && (nextItem.item as IPackRef).pack_id == trap.pack_id)
			{
				return;
			}

			// The pack is unloaded only when leaving for an item outside this trap's pack.
			if (!string.IsNullOrEmpty(trap.pack_id))
			{
				Env.dlc.dlc.TryUnloadPack(trap.pack_id);
			}
		}

		protected override Transform GetBuyButtonPosition()
		{
			return (_buyButtons.Count == 0) ? TopButtonPosition : BottomButtonPosition;
		}

		protected void Buy(StoreItemRef storeItem, CountableItemType currency, Int64 price, bool withConversion)
		{
			Env.play.EvolveTrap(storeItem, currency, price, withConversion);
			Refresh();
			OnRefreshInvoked();

			GameMessenger.Get<MessageItemBought>().Send(storeItem.id, CountableItem.id(currency));
		}

		protected override void Awake()
		{
			base.Awake();

			_trapsCountProgressPlate = TrapsCountProgressPlate.Create(TrapsCountProgressOffset);
		}

		private void UpdateTrapIconColor()
		{
			TrapRef trap = this._storeItem.item as TrapRef;

			int level = Env.play.rules.GetTrapLevel(trap);
			// Passing true includes inactive children, so hidden textures also get the right
			// shader.
			UITexture[] textures = IconContainer.GetComponentsInChildren<UITexture>(true);
			foreach (UITexture tex in textures)
			{
				tex.shader = level > 0 ? normalColoredShader : hasNoTrapsShader;
			}
		}

		private void TrapsCountEvolveParts()
		{
			_trapsCountProgressPlate.Init(_storeItem, 0);
		}

		private void UpdateButtons()
		{
			// Starts from hidden buy buttons and a hidden Or label; only ShowEvolving creates new
			// ones.
			HideBuyButtons();
			OrLabel.gameObject.SetActive(false);

			TrapRef trap = this._storeItem.item as TrapRef;

			int trapLevel = Env.play.rules.GetTrapLevel(trap);
			bool isExist = trapLevel > 0;
			bool canEvolveNext = false;
			bool isMaxLevel = false;

			int trapsCount = Env.play.rules.GetTrapCount(trap);

			if (trapLevel > 0)
			{
				EvolveRef evolveRef = Env.play.rules.GetEvolveRef(trap);
				// Levels 1 through evolves.Count can still evolve. With 3 evolves, level 4 counts
				// as max.
				isMaxLevel = trapLevel > trap.evolves.Count;
				// Evolving is offered only once the trap count reaches the EvolveRef's items
				// count. With 5 needed and 3 held, ShowInfo is used.
				if (trapsCount < evolveRef.Get_itemsCount() || isMaxLevel)
				{
					ShowInfo(true, trapLevel, trap);
				}
				else
				{
					canEvolveNext = true;
					ShowEvolving(trapLevel, trap, evolveRef);
				}
			}
			else
			{
				// An unowned trap shows level-1 stats without writing the level label, since
				// LevelBlock is hidden.
				ShowInfo(false, 1, trap);
			}


			NormalBlock.SetActive(!canEvolveNext);
			EvolvedBlock.SetActive(canEvolveNext);

			LevelBlock.SetActive(isExist);
			NewLevelBlock.SetActive(canEvolveNext);

			HasNoTrapsBlocks.ForEach(go => go.SetActive(!isExist));
			// The count progress plate is shown only for an owned trap below max level.
			TrapsCountProgressOffset.gameObject.SetActive(isExist && !isMaxLevel);

			MaxLevelBlock.SetActive(isMaxLevel);
			if (isMaxLevel)
			{
				MaxTrapsLabel.nonLocalizedText = Strings.GetStringFormat("LID_YOU_HAVE_X_TRAPS", trapsCount);
			}

			bool needActivateControls = IsBundleContentAvailable();
			if (!needActivateControls)
			{
				HideAllControls();
			}
		}

		private string GetEffectValueByString(GameplayEffectRef gameplayRef, int level)
		{
			// effect can be not relative
			var effectValueString = !gameplayRef.relative
				? gameplayRef.valuesByLevel[level -1].ToString() + " " + Strings.GetString(gameplayRef.lid_parameter)
				: string.Format("{0:00}%", gameplayRef.valuesByLevel[level - 1] * 100);
			return effectValueString;
		}

		private void ShowInfo(bool exist, int level, TrapRef trapRef)
		{
			if (exist)
			{
				LevelLabel.nonLocalizedText = level.ToString();
			}
			LevelLabel.GetComponent<UILabel>().color = NormalColor;
			// Chance is stored as a fraction and truncated toward zero: 0.257 becomes 25%.
			Int32 chance = (Int32)(trapRef.chanceByLevel[level - 1] * 100.0f);
			ChanceValueNormal.nonLocalizedText = chance.ToString() + "%";

			GameplayEffectRef gameplayRef =
				(GameplayEffectRef)Env.play.reference.Get<GameplayEffectRef>(trapRef.gameplayEffects[0]);

			EffectValueNormal.nonLocalizedText = GetEffectValueByString(gameplayRef, level);

			EffectDescriptionNormal.nonLocalizedText = Strings.GetString(gameplayRef.lid);

			DescriptionLabel.nonLocalizedText = Strings.GetString(trapRef.lid_description);

			_redirect = null;
			bool needRedirect = false;
			// At max level there is no redirect, so only the info and the trap count are shown.
			bool overEvolved = level > trapRef.evolves.Count;
			if (!overEvolved
				&& this._storeItem.Get_redirect_enabled())
			{
				String title;
				needRedirect = GetRedirectInfo(_storeItem, out title, out _redirect);
				RedirectButtonLabel.nonLocalizedText = title;
			}
			RedirectButton.SetActive(needRedirect);
		}

		private void ShowEvolving(int level, TrapRef trapRef, EvolveRef evolveRef)
		{
			RedirectButton.SetActive(false);

			LevelLabel.nonLocalizedText = level.ToString();
			NewLevelLabel.nonLocalizedText = (level + 1).ToString();

			int levelsCount = trapRef.chanceByLevel.Count;

			// Both indices are clamped to the last chance entry. With 3 entries at level 3, the
			// old index is 2 and the new index clamps from 3 to 2.
			int oldIndex = ((level - 1) >= levelsCount) ? (levelsCount - 1) : (level - 1);
			Int32 oldChance = (Int32)(trapRef.chanceByLevel[oldIndex] * 100.0f);
			ChanceValueEvolveOld.nonLocalizedText = oldChance.ToString() + "%";

			int newIndex = (level >= levelsCount) ? (levelsCount - 1) : (level);
			Int32 newChance = (Int32)(trapRef.chanceByLevel[newIndex] * 100.0f);
			ChanceValueEvolveNew.nonLocalizedText = newChance.ToString() + "%";

			GameplayEffectRef gameplayRef =
				(GameplayEffectRef)Env.play.reference.Get<GameplayEffectRef>(trapRef.gameplayEffects[0]);

			EffectValueEvolveOld.nonLocalizedText = GetEffectValueByString(gameplayRef, level);
			EffectValueEvolveNew.nonLocalizedText = GetEffectValueByString(gameplayRef, level + 1);
			EffectDescriptionEvolve.nonLocalizedText = Strings.GetString(gameplayRef.lid);

			// Buttons come from the EvolveRef prices, so the purchase here is the evolve step, not
			// the base item.
			GenerateBuyButtons(evolveRef);

			OrLabel.gameObject.SetActive(_buyButtons.Count == 2);

		}

		private void HideAllControls()
		{
			_buyButtons.ForEach(b => b.SetEnabled(false));
			LevelBlock.SetActive(false);
			NewLevelBlock.SetActive(false);

			HasNoTrapsBlocks.ForEach(go => go.SetActive(false));
			TrapsCountProgressOffset.gameObject.SetActive(false);

			MaxLevelBlock.SetActive(false);
			RedirectButton.SetActive(false);
		}

		/// <summary>
		/// Picks the stored price and handler for the currency. A lock already reached is passed as
		/// 0: unlockLevel 5 with _level 8 becomes 0, so the button shows no lock.
		/// </summary>
		private void AddButton(StoreItemRef purchasedItem, Int32 itemsCount, CountableItemType currency, Int32 unlockLevel, Int32 unlockClanLevel)
		{
			Action onBuy = null;
			Int64 price = 0;
			switch (currency)
			{
				case CountableItemType.sc:
					price = this._priceSC;
					onBuy = OnSCBuy;
					break;
				case CountableItemType.hc:
					price = this._priceHC;
					onBuy = OnHCBuy;
					break;
				case CountableItemType.fc:
					price = this._priceFC;
					onBuy = OnFCBuy;
					break;
			}

			Transform buttonPositon = GetBuyButtonPosition();

			if (unlockLevel <= _level)
			{
				unlockLevel = 0;
			}

			if (unlockClanLevel <= _clanLevel)
			{
				unlockClanLevel = 0;
			}
			

			StoreBuyButton buyButton = StoreBuyButton.CreateButton(buttonPositon, currency, price, unlockLevel, unlockClanLevel, onBuy);
			_buyButtons.Add(buyButton);
		}

		private void GenerateBuyButtons(EvolveRef evolveRef)
		{
			Game.Server.PlayRules rules = Env.play.rules;

			// During this tutorial setting, no evolve buttons are created at all.
			if (TutorialProps.DoNotShowBuyButtons)
			{
				return;
			}

			// Prices are stored in fields because OnSCBuy, OnHCBuy and OnFCBuy read them later
			// when pressed.
			this._priceSC = evolveRef.Get_price_SC();
			this._priceHC = evolveRef.Get_price_HC();
			this._priceFC = evolveRef.Get_price_FC();
			Int32 unlockLevelSC = rules.GetLock(_storeItem, CountableItemType.sc);
			Int32 unlockLevelHC = rules.GetLock(_storeItem, CountableItemType.hc);
			Int32 unlockLevelFC = rules.GetLock(_storeItem, CountableItemType.fc);
			Int32 unlockLevelClanSC = Env.clan.inventoryRules.GetClanLock(_storeItem, CountableItemType.sc);
			Int32 unlockLevelClanHC = Env.clan.inventoryRules.GetClanLock(_storeItem, CountableItemType.hc);
			Int32 unlockLevelClanFC = Env.clan.inventoryRules.GetClanLock(_storeItem, CountableItemType.fc);

			// Only currencies with a positive price get a button. They are added in SC, FC, HC
			// order, so the first priced one takes the top slot.
			bool canBuySC = this._priceSC > 0;
			bool canBuyHC = this._priceHC > 0;
			bool canBuyFC = this._priceFC > 0;

			if (canBuySC)
			{
				AddButton(this._storeItem, evolveRef.Get_itemsCount(), CountableItemType.sc, unlockLevelSC, unlockLevelClanSC);
			}

			if (canBuyFC)
			{
				AddButton(this._storeItem, evolveRef.Get_itemsCount(), CountableItemType.fc, unlockLevelFC, unlockLevelClanFC);
			}

			if (canBuyHC)
			{
				AddButton(this._storeItem, evolveRef.Get_itemsCount(), CountableItemType.hc, unlockLevelHC, unlockLevelClanHC);
			}
		}


		private void OnSCBuy()
		{
			// Uses the SC price stored by the most recent GenerateBuyButtons call.
			Env.play.TryToBuy(_storeItem, CountableItemType.sc, this._priceSC, true, Buy);
		}

		private void OnHCBuy()
		{
			Env.play.TryToBuy(_storeItem, CountableItemType.hc, this._priceHC, true, Buy);
		}

		private void OnFCBuy()
		{
			Env.play.TryToBuy(_storeItem, CountableItemType.fc, this._priceFC, true, Buy);
		}

		#region cheats

		public void ResetTraps()
		{
		}

		private void AddCountableItem(Int32 count)
		{
		}

		public void AddCountableItem1()
		{
			AddCountableItem(1);
		}

		public void AddCountableItem10()
		{
			AddCountableItem(10);
		}

		public void AddCountableItem100()
		{
			AddCountableItem(100);
		}
		#endregion cheats


		public void OnRedirect()
		{
			LangUtils.InvokeEvent(_redirect);
		}

		public void OnLeaderboardsUpdated()
		{
			Refresh();
		}

		public void OnLocalWatchdogItemExpired(string itemId)
		{
			if (_storeItem != null)
			{
				// The page refreshes only when the expired watchdog item is the chapter that locks
				// this store item.
				if (string.Equals(_storeItem.Get_locked_by_chapter(), itemId))
				{
					Refresh();
				}
			}
		}
	}
}
