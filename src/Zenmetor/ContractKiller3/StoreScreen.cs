/*
 * Drives a horizontally scrolling store screen. One of the static SetupAs methods fills the shared
 * DisplaySettings, and Init then reads it to choose the title, the filter and the sort. The
 * Populate coroutine filters every StoreItemRef, merges in owned drone weapons, sorts the result
 * into _showedStoreItems and then builds plates for it. Plates are keyed by list index in
 * _createdPlates and are created lazily within _pageSize of the scroll position, while the first,
 * last and selected ones are kept. Game messages only set a flag, so Refresh runs on the next
 * Update. Reopen reruns Populate behind a modal wait dialog with Update paused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Zenmetor.ContractKiller3
{
  /// <summary>
  /// The message subscriber interfaces take effect only after Start subscribes. OnDestroy drops
  /// every subscription.
  /// </summary>
  public class StoreScreen : BaseScreen, IPurchaisingScreen
    , Message.ISubscriber
    , MessageBodySkinAdded.ISubscriber
    , MessageClanMapAdded.ISubscriber
    , MessageCountableAmountChanged.ISubscriber
    , MessageIAPPurchaised.ISubscriber
    , MessageItemEquipped.ISubscriber
    , MessageOverrideChanged.ISubscriber
    , MessageTrapAdded.ISubscriber
    , MessageWeaponAdded.ISubscriber
  {
    /// <summary>
    /// Craft changes the title, the bottom board category, the filter and the sort.
    /// SupportDroneWeapons only changes what Populate collects and how items are sorted.
    /// </summary>
    public enum DisplayType
    {
      Default,
      Craft,
      SupportDroneWeapons
    }

    /// <summary>
    /// Configuration read by Init, so a SetupAs call has to come first. When filter or sort is
    /// non-null, it replaces the category's default filter or the reference-order sort.
    /// </summary>
    public struct DisplaySettings
    {
      public DisplayType type;
      public string categoryId;
      public Comparison<StoreItemRef> sort;
      public Func<StoreItemRef, bool> filter;
      public SupportDroneWeaponSlotRef droneWeaponSlot;
    }

    /// <summary>
    /// Static and shared, so each Init uses whatever setup was last applied.
    /// </summary>
    public static DisplaySettings displaySettings;
    /// <summary>
    /// Filled in OnActivate and set to null in OnDeactivate and OnDestroy, so a reader outside an
    /// active screen can get null.
    /// </summary>
    public static List<MysteryBoxRef> currentlyAvailableMysteryBoxes = new List<MysteryBoxRef>();
    public static List<DropRef> possiblePVPDrop = new List<DropRef>();
    #region Static Methods
    /// <summary>
    /// Resets every field so that a sort, filter or drone slot left by an earlier setup cannot
    /// carry over. The other SetupAs methods call this first for the same reason.
    /// </summary>
    public static void SetupAsDefault(string categoryId)
    {
      displaySettings.sort = null;
      displaySettings.filter = null;
      displaySettings.droneWeaponSlot = null;
      displaySettings.categoryId = categoryId;
      displaySettings.type = DisplayType.Default;
    }

    public static void SetupAsCraft(string categoryId)
    {
      SetupAsDefault(categoryId);
      displaySettings.type = DisplayType.Craft;
    }

    public static void SetupAsSupportDroneWeapons(string categoryId, SupportDroneWeaponSlotRef slot)
    {
      SetupAsDefault(categoryId);
      displaySettings.type = DisplayType.SupportDroneWeapons;
      // Sorts ascending by shown power, because CompareWeaponsByWower compares the first power to
      // the second.
      displaySettings.sort = CompareWeaponsByWower;
      displaySettings.droneWeaponSlot = slot;
    }
    #endregion

    #region Non-Static Properties

    public bool EnableUpdates
    {
      get { return _enableUpdates; }
      set { _enableUpdates = value; }
    }

    public void SetSCBuyOverride(Action scBuyOverride)
    {
      Array.ForEach(Contents, c => c.SetSCBuyOverride(scBuyOverride));
    }

    public void SetEquipOverride(Action<StoreScreenContent> equipOverride)
    {
      Array.ForEach(Contents, c => c.SetEquipOverride(equipOverride));
    }

    public override string TopPanelTitle
    {
      get { return _screenTitleLid; }
    }

    public override BottomBoard.Category BottomBoardCategory
    {
      get { return _bottomBoardCategory; }
    }

    public override bool HasBottomBoard
    {
      get { return false; }
    }

    public override bool IsCached()
    {
      return true;
    }
    #endregion

    #region Activate / Deactivate Methods
    /// <summary>
    /// Reopen is attached to clan inventory updates here and detached in OnDeactivate, which keeps
    /// the pair balanced across activations. The two reference caches are rebuilt each time because
    /// deactivation nulls them.
    /// </summary>
    protected override void OnActivate()
    {
      Env.playhaven.StoreLaunch();
      Env.clan.clanInventoryUpdated += Reopen;
      currentlyAvailableMysteryBoxes = CacheMysteryBoxes();
      possiblePVPDrop = Env.play.GetPossibleDropForDuel().ToList();
    }

    protected override void OnDeactivate()
    {
      Env.clan.clanInventoryUpdated -= Reopen;
      Array.ForEach(Contents, c => c.Deactivate());

      // The implicit Unity object bool check also skips a plate whose GameObject was already
      // destroyed.
      if (_selectedItem)
      {
        _selectedItem.Selected(false);
      }
      _selectedItem = null;
      _selectedButton = null;
      _filter = null;
      // Hides the fourth-currency plate that Show4thCurrencyPlate may have turned on.
      GameMessenger.Get<MessageFourthCurrencyVisibility>().Send(false);
      ClearReferenceCache();
      ClearCreatedPlates();
    }

    public override string GetScreenName()
    {
      return _screenName;
    }
    #endregion
    #region Helpers

    /// <summary>
    /// Widens the scroll panel's clip region to Utils.GetWidth(). Hooking OnSelected means a tap on
    /// any plate's tab button goes through Select(TabButton).
    /// </summary>
    private void Awake()
    {
      UIPanel panel = ScrollView.GetComponent<UIPanel>();
      Vector4 clippingRange = panel.baseClipRegion;
      clippingRange.z = Utils.GetWidth();
      panel.baseClipRegion = clippingRange;
      _tabControl = Grid.GetComponent<NGUIControlsLibrary.TabControl>();
      _tabControl.OnSelected += Select;
      _autoScroll = ScrollView.GetComponent<ScrollViewAutoScroll>();
    }

    /// <summary>
    /// Runs the work deferred by message handlers and the AfterUpdate setters. ReOpenCoroutine
    /// turns it off so it never touches a list that is half rebuilt.
    /// </summary>
    private void Update()
    {
      if (!_enableUpdates)
      {
        return;
      }
      if (_refreshOnNextUpdate)
      {
        Refresh();
        _refreshOnNextUpdate = false;
      }

      // A pending selection by item id wins over a pending store-item selection, which is
      // discarded in the same frame.
      if (!string.IsNullOrEmpty(_selectOnNextUpdate))
      {
        ScrollView.ResetPosition();
        Select(_selectOnNextUpdate);
        _selectOnNextUpdate = string.Empty;
        _selectStoreItemOnNextUpdate = string.Empty;
      }

      if (!string.IsNullOrEmpty(_selectStoreItemOnNextUpdate))
      {
        ScrollView.ResetPosition();
        SelectStoreItem(_selectStoreItemOnNextUpdate);
        _selectStoreItemOnNextUpdate = string.Empty;
      }

      // Every frame, this checks whether the scroll position has moved past the plate window built
      // last time.
      UpdateBottomPanel();
    }

    private IEnumerator UpdateGrid()
    {
      yield return new WaitForEndOfFrame();
      yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Subscriptions live until OnDestroy rather than per activation, so a cached screen that is
    /// not active still sets its refresh flag.
    /// </summary>
    private void Start()
    {
      GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
      GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);
      GameMessenger.Get<MessageItemEquipped>().Subscribe(this);
      GameMessenger.Get<MessageWeaponAdded>().Subscribe(this);
      GameMessenger.Get<MessageTrapAdded>().Subscribe(this);
      GameMessenger.Get<MessageClanMapAdded>().Subscribe(this);
      GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
      GameMessenger.Get<MessageBodySkinAdded>().Subscribe(this);
    }

    private void OnDestroy()
    {
      GameMessenger.UnsubscribeFromAll(this);
      ClearReferenceCache();
    }

    /// <summary>
    /// Must run after a SetupAs call and before Populate. The filter is chosen in this order: the
    /// category default, then the craft filter in Craft mode, then displaySettings.filter if it is
    /// set. _comparing stays null unless displaySettings.sort is set.
    /// </summary>
    public void Init()
    {
      _postPopulate = null;
      _comparing = null;
      _showedStoreItems.Clear();

      _selectionAllowed = true;
      _filter = DefaultCategoryFilter;
      _screenName = displaySettings.categoryId;
      _bottomBoardCategory = BottomBoard.Category.None;
      // categoryRef.lid is read straight away, so the configured category id must resolve even in
      // Craft mode.
      CategoryRef categoryRef = Env.play.reference.Get<CategoryRef>(_screenName);
      _screenTitleLid = categoryRef.lid;
      if (displaySettings.type == DisplayType.Craft)
      {
        _bottomBoardCategory = BottomBoard.Category.Craft;
        _screenName = "Craft";
        _screenTitleLid = "LID_CRAFT_SCREEN_TITLE";
        _bottomBoardCategory = BottomBoard.Category.Craft;
        _filter = Env.play.GetCraftCategoryFilter(displaySettings.categoryId);
      }

      if (displaySettings.filter != null)
      {
        _filter = displaySettings.filter;
      }

      if (displaySettings.sort != null)
      {
        _comparing = displaySettings.sort;
      }

      InitVisual();
    }

    /// <summary>
    /// Clears the list before PrepareScrollView so that no edge plates are built from the previous
    /// contents. The slide-in animation is added only when uiAnimationsLod is above zero.
    /// </summary>
    private void InitVisual()
    {
      _showedStoreItems.Clear();
      PrepareScrollView();
      DownloadManager.Init(OnDLCStateChanged);
      SetBackground(0);
      NothingAvailableLabel.gameObject.SetActive(false);
      if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
      {
        _bottomAnimation = NGUITools.AddMissingComponent<Zenmetor.UIAnimation.UIAnimationMoveHere>(ScrollView.transform.parent.gameObject);
        _bottomAnimation.Setup(0, -300, 0, .5f, Zenmetor.UIAnimation.Interpolators.EasingType.CircularOut).SetSkipFrame(2).Play();
      }
    }

    private static bool DroneTutorialFilter()
    {
      return !TutorialProps.SupportDroneTutorialInProgress;
    }

    /// <summary>
    /// Sorts by these keys in turn: coming-soon items last, disable_auto_sorting items first, items
    /// that can be crafted now first, items with enough ingredients first, items with more
    /// ingredients first, higher power first, then lower order first. Example: two craftable items
    /// with equal ingredient counts and powers 50 and 80 put the 80 first. If both had power 80,
    /// order 2 would come before order 5.
    /// </summary>
    private void SortCraftedItems(List<StoreItemRef> input)
    {
      input.Sort((a, b) =>
      {
        Services.Play p = Env.play;
        Zenmetor.ContractKiller3.Game.Server.PlayRules rules = p.rules;
        if (a.coming_soon && !b.coming_soon)
        {
          return 1;
        }
        if (b.coming_soon && !a.coming_soon)
        {
          return -1;
        }
        if (a.disable_auto_sorting && !b.disable_auto_sorting)
        {
          return -1;
        }
        if (b.disable_auto_sorting && !a.disable_auto_sorting)
        {
          return 1;
        }
        if (Env.store.CanBeCraftedNow(a) && !Env.store.CanBeCraftedNow(b))
        {
          return -1;
        }
        if (!Env.store.CanBeCraftedNow(a) && Env.store.CanBeCraftedNow(b))
        {
          return 1;
        }
        if (Env.store.IsEnoughIngredients(a.craftRecipe) && !Env.store.IsEnoughIngredients(b.craftRecipe))
        {
          return -1;
        }
        if (!Env.store.IsEnoughIngredients(a.craftRecipe) && Env.store.IsEnoughIngredients(b.craftRecipe))
        {
          return 1;
        }
        if (Env.store.GetAmountOfIngredients(a.craftRecipe) > Env.store.GetAmountOfIngredients(b.craftRecipe))
        {
          return -1;
        }
        if (Env.store.GetAmountOfIngredients(a.craftRecipe) < Env.store.GetAmountOfIngredients(b.craftRecipe))
        {
          return 1;
        }
        if (p.GetPower(a.id, a as IPowerRef) > p.GetPower(b.id, b as IPowerRef))
        {
          return -1;
        }
        if (p.GetPower(a.id, a as IPowerRef) < p.GetPower(b.id, b as IPowerRef))
        {
          return 1;
        }
        if (a.order > b.order)
        {
          return 1;
        }
        if (a.order < b.order)
        {
          return -1;
        }
        return 0;
      });
    }

    /// <summary>
    /// Rebuilds _showedStoreItems and the plates, yielding between steps to spread the work over
    /// frames. Afterwards it restores the previous selection if that item is still listed, and
    /// otherwise falls back to the tab control's first button.
    /// </summary>
    public IEnumerator Populate()
    {
      Show4thCurrencyPlate();

      if (displaySettings.type == DisplayType.SupportDroneWeapons)
      {
        SupportDroneRef drone = Env.play.rules.GetCurrentSupportDroneRef();
        string key = "drone_weapons_" + displaySettings.droneWeaponSlot.weapon_type;
        yield return null;
        // Polls the asynchronous inventory query once per frame until it reports finished.
        IFunc<List<StoreItemRef>> func = Env.play.CreateInventoryForEquippedDroneWeaponsByType(displaySettings.droneWeaponSlot.weapon_type);
        while (!func.isFinished)
        {
          yield return null;
        }

        List<StoreItemRef> dic = func.result;
        yield return null;
        yield return null;
        // Looks for the drone weapon that is currently equipped. If none is found, _postPopulate
        // stays null and nothing is preselected.
        var item = dic.Find(i => Env.play.rules.gameState.Inventory.IsSupportDroneWeaponEquipped(i.inventoryIndex));
        yield return null;

        {
          var best = item;

          if (best != null)
          {
            long bestPower = best == null ? 0 : Env.play.GetShownPower(best.item, best.inventoryIndex);
            long itemPower = Env.play.GetShownPower(item.item, item.inventoryIndex);
            if (itemPower >= bestPower)
            {
              best = item;
            }
            // Runs at the very end of Populate. It only queues the selection, which Update
            // performs once EnableUpdates is true again.
            _postPopulate = () =>
            {
              SelectStoreItemAfterUpdate(best.id);
            };
          }
        }
        yield return null;
        UpdateInventoryItems(dic);
      }
      else
      {
        // Outside drone-weapon mode, _inventoryItems becomes an empty list.
        UpdateInventoryItems(null);
      }

      List<StoreItemRef> all = Env.play.reference.GetAll<StoreItemRef>();

      _showedStoreItems = new List<StoreItemRef>();
      List<StoreItemRef> availableDroneWeapons = all.FindAll(it => _filter(it));
      for (int i = 0; i < availableDroneWeapons.Count; i++)
      {
        var ge = availableDroneWeapons[i];
        string id = ge.item.id;
        // An item that the player owns, or whose base map the clan holds, is flagged hidden unless
        // it is a drone weapon. A flagged entry skips the availability check and replaces a listed
        // entry with the same item id only if its priority is higher. Example: owned entries A1
        // (priority 2) and then A2 (priority 5) for one item: A1 is added, then A2 replaces it,
        // and a later A3 with priority 1 is skipped.
        bool hidden = false;
        bool hasItem = Env.play.rules.gameState.Inventory.HasItem(id);
        bool hasBaseMap = Env.clan.rules.IsInClan() && Env.clan.rules.GetClanState().clanInventory.HasBaseMap(id);
        if (hasItem || hasBaseMap)
        {
          if (!(ge.item is SupportDroneWeaponRef))
          {
            hidden = true;
          }
        }
        // Entries that are not flagged are dropped when they are unavailable or hidden in the
        // store.
        if (!hidden && (!Env.store.IsItemAvailable(ge) || Env.play.IsHiddenInStore(ge)))
        {
          continue;
        }

        StoreItemRef exist = hidden ? _showedStoreItems.Find(si => si.item.id == id) : null;

        if (exist == null || !hidden || ge.Get_priority() > exist.Get_priority())
        {
          _showedStoreItems.Remove(exist);
          _showedStoreItems.Add(ge);
        }

        if (i % 3 == 0) //слишком долго выполняется в ассете DroneWeaponShopForOverride для 133 элементов
          yield return new WaitForEndOfFrame();
      }

      // Owned drone weapons are appended without the availability and duplicate checks above.
      if (_inventoryItems != null)
      {
        _showedStoreItems.AddRange(_inventoryItems);
      }

      // Craft mode always uses SortCraftedItems, even when displaySettings.sort is set. Otherwise
      // the custom comparison is used if there is one, and failing that the reference order.
      if (_bottomBoardCategory == BottomBoard.Category.Craft)
      {
        SortCraftedItems(_showedStoreItems);
      }
      else if (_comparing != null)
      {
        _showedStoreItems.Sort(_comparing);
      }
      else
      {
        _showedStoreItems.Sort(Env.play.CompareItemsByOrder);
      }

      if (AJavaTools.Properties.IsBuildAmazon())
      {
        int _showedStoreItemsCount = _showedStoreItems.Count;
        for(int i = 0; i < _showedStoreItemsCount; i++)
        {
          if (_showedStoreItems[i].lid.Equals("LID_MYSTERY_BOX_2"))
          {
            _showedStoreItems.RemoveAt(i);
            _showedStoreItemsCount--;
          }
        }
      }

      // Rebuilds the plates from scratch for the new list. PrepareScrollView creates the first and
      // last plates, and UpdateItemsPlates creates the window around scroll position 0.
      PrepareScrollView();
      UpdateItemsPlates();
      // _sItemRef survives between populations, so a Reopen keeps the user's selection while that
      // entry is still listed.
      if (_sItemRef != null && _showedStoreItems.Contains(_sItemRef))
      {
        SelectStoreItemAfterUpdate(_sItemRef.id);
      }
      else
      {
        // With an empty list, FirstOrDefault yields null.
        _tabControl.SelectItem(_tabControl.Items.FirstOrDefault(), true);
      }
      bool nothingAvailable = _showedStoreItems.Count == 0;
      NothingAvailableLabel.gameObject.SetActive(nothingAvailable);
      Refresh();
      yield return null;
      // Runs only after the plates exist and Refresh has completed.
      LangUtils.InvokeEvent(_postPopulate);
    }

    public void SetSelectionAllowed(bool allowed)
    {
      _selectionAllowed = allowed;
    }

    /// <summary>
    /// The selection is deferred to Update, which resets the scroll position before selecting.
    /// </summary>
    public void SelectAfterUpdate(string itemId)
    {
      _selectOnNextUpdate = itemId;
    }

    public void SelectStoreItemAfterUpdate(string storeItemId)
    {
      _selectStoreItemOnNextUpdate = storeItemId;
    }

    /// <summary>
    /// Matches on the StoreItemRef id, whereas Select(string) matches on the wrapped item id. Both
    /// move the bar to the item's share of the list, build plates around it and then select its
    /// button. Example: with 21 items and a page size of 7, index 10 gives a bar value of 10/20 =
    /// 0.5. With 7 or fewer items, the bar stays at 0.
    /// </summary>
    public void SelectStoreItem(string storeItemId)
    {
      StoreItemRef item = _showedStoreItems.Find(si => string.Equals(si.id, storeItemId));
      if (item == null)
      {
        return;
      }
      ScrollBar.value = _showedStoreItems.Count <= _pageSize ? 0 : (float)_showedStoreItems.IndexOf(item) / (_showedStoreItems.Count - 1);
      UpdateItemsPlates();

      NGUIControlsLibrary.TabButton button = _tabControl.Items.Find(button_ => button_.GetComponent<BaseItemPlate>().Item.id == storeItemId);
      // Returns without selecting anything if no created plate carries this id.
      if (button == null) {
        return;
      }
      _tabControl.SelectItem(button, true, true);
      _selectedItemIndex = _showedStoreItems.IndexOf(item);
    }

    public void Select(string itemId)
    {
      StoreItemRef item = _showedStoreItems.Find(si => string.Equals(si.item.id, itemId));
      if (item == null)
      {
        return;
      }
      ScrollBar.value = _showedStoreItems.Count <= _pageSize ? 0 : (float)_showedStoreItems.IndexOf(item) / (_showedStoreItems.Count - 1);
      UpdateItemsPlates();

      NGUIControlsLibrary.TabButton button = _tabControl.Items.Find(button_ => button_.GetComponent<BaseItemPlate>().Item.item.id == itemId);
      if (button == null) {
        return;
      }
      _tabControl.SelectItem(button, true, true);
      _selectedItemIndex = _showedStoreItems.IndexOf(item);
    }

    /// <summary>
    /// The shared selection path, reached from tab taps, the Select overloads and DLC state
    /// changes. It moves the highlight, remembers _sItemRef for later reopens and picks the
    /// background. It then reinitialises every content panel with the item, its pack status and the
    /// Refresh and Reopen callbacks.
    /// </summary>
    public void Select(NGUIControlsLibrary.TabButton button)
    {
      if (!_selectionAllowed || button == null)
      {
        return;
      }
      _selectedButton = button;

      if (_selectedItem != null)
      {
        _selectedItem.Selected(false);
      }

      _selectedItem = _selectedButton.GetComponent<BaseItemPlate>();
      _sItemRef = _selectedItem.Item;
      _selectedItemIndex = _showedStoreItems.IndexOf(_sItemRef);
      SetProperBackground();
      EntityRef itemRef = _sItemRef.item;
      DLC.AssetBundlePack.Status status = DLCDownloadManager.GetItemPackStatus(itemRef);
      Array.ForEach(Contents, c => c.Init(_sItemRef, status, Refresh, Reopen));
      // Passes a null pack id when the item is not an IPackRef.
      DownloadManager.Init(OnDLCStateChanged, (itemRef as IPackRef)?.pack_id);
      _autoScroll.ScrollTo(_selectedItem.transform);
      _selectedItem.Selected(true);
    }

    public void OnOverrideChanged()
    {
      RefreshOnNextUpdate();
    }

    public void OnIAPPurchaised()
    {
      RefreshOnNextUpdate();
    }

    /// <summary>
    /// When more than one listed entry wraps this skin, a full Reopen reruns the owned-item merge
    /// in Populate. A single entry only needs a refresh.
    /// </summary>
    public void OnBodySkinAdded(string itemId)
    {
      if (_showedStoreItems.Count(i => i.item.id == itemId) > 1)
      {
        Reopen();
      }
      else
      {
        RefreshOnNextUpdate();
      }
    }

    public void OnWeaponAdded(string itemId)
    {
      RefreshOnNextUpdate();
    }

    public void OnClanMapAdded(string itemId)
    {
      RefreshOnNextUpdate();
    }

    public void OnTrapAdded(string itemId)
    {
      RefreshOnNextUpdate();
    }

    public void OnItemEquipped(string itemId)
    {
      RefreshOnNextUpdate();
    }

    public void OnCountableAmountChanged(string id, long amount)
    {
      RefreshOnNextUpdate();
    }

    public void Reopen()
    {
      Reopen(null);
    }

    /// <summary>
    /// Starts the coroutine on this MonoBehaviour, so the GameObject has to be active.
    /// </summary>
    public void Reopen(StoreItemRef addToInventory)
    {
      StartCoroutine(ReOpenCoroutine(addToInventory));
    }

    /// <summary>
    /// Returns the first content panel that is active and enabled, or null if there is none.
    /// </summary>
    public StoreScreenContent GetCurrentStoreScreenContent()
    {
      for (int i = 0; i < Contents.Length; i++)
      {
        if (Contents[i].isActiveAndEnabled)
        {
          return Contents[i];
        }
      }
      return null;
    }

    /// <summary>
    /// Each arrow shows only while the bar is more than one item step away from its end. Example: 5
    /// items give a step of 0.25, so at a value of 0.2 the left arrow hides and the right one
    /// shows. With 0 or 1 items the step is 0.
    /// </summary>
    public void OnScrolled()
    {
      float step = _showedStoreItems.Count <= 1 ? 0 : (1f / (_showedStoreItems.Count - 1));
      LeftArrow.SetActive(ScrollBar.value > step);
      RightArrow.SetActive(ScrollBar.value < (1 - step));
    }

    /// <summary>
    /// Reselecting the same button reinitialises the content panels with the new pack status.
    /// </summary>
    private void OnDLCStateChanged()
    {
      Select(_selectedButton);
    }

    /// <summary>
    /// True only for drone weapons whose weapon_type matches the slot's weapon_type. currentDrone
    /// is not consulted.
    /// </summary>
    private static bool IsStoreItemSuitsThisSlot(StoreItemRef item, SupportDroneRef currentDrone, SupportDroneWeaponSlotRef slot)
    {
      if (item.item is SupportDroneWeaponRef == false)
      {
        return false;
      }
      SupportDroneWeaponRef weaponRef = item.item as SupportDroneWeaponRef;
      if (weaponRef.weapon_type != slot.weapon_type)
      {
        return false;
      }
      return true;
    }

    private static int CompareWeaponsByWower(StoreItemRef item1, StoreItemRef item2)
    {
      return Env.play.GetShownPower(item1.item, item1.inventoryIndex).CompareTo(Env.play.GetShownPower(item2.item, item2.inventoryIndex));
    }

    /// <summary>
    /// Maps a StoreItemRef id to the id of the item it wraps, so tutorial rewards can be compared
    /// with inventory item ids.
    /// </summary>
    private static readonly Converter<string, string> _mapper = s => Env.play.reference.Get<StoreItemRef>(s).item.id;

    /// <summary>
    /// Keeps items in the configured category, excluding craft parts and craft-only items. While
    /// the support drone tutorial is in progress, it rejects everything.
    /// </summary>
    private static bool DefaultCategoryFilter(StoreItemRef s)
    {
      return s.Get_category_id() == displaySettings.categoryId && !(s.item is CraftPartRef) &&
          s.visibilityType != StoreItemVisibilityType.ONLY_IN_CRAFT &&
          DroneTutorialFilter();
    }

    /// <summary>
    /// Keeps only drone weapons that the inventory holds at their inventoryIndex, and during the
    /// drone tutorial only those that are rewards. A null input yields an empty list, so
    /// _inventoryItems is never null after this call.
    /// </summary>
    private void UpdateInventoryItems(List<StoreItemRef> inventoryItems)
    {
      List<string> rewardsInTutorial = null;
      if (TutorialProps.SupportDroneTutorialInProgress)
      {
        var list = RefUtils.GetListOfString(Env.play.reference, "rewards_for_support_drone_mission");
        rewardsInTutorial = list.ConvertAll(_mapper);
      }

      _inventoryItems = new List<StoreItemRef>();
      if (inventoryItems != null)
      {
        foreach (var i in inventoryItems)
        {
          bool show = false;
          if (i.item is SupportDroneWeaponRef)
          {
            show = Env.play.rules.gameState.Inventory.HasSupportDroneWeapon(i.inventoryIndex);
            if (rewardsInTutorial != null && !rewardsInTutorial.Contains(i.item.id))
            {
              show = false;
            }
          }
          if (show)
          {
            _inventoryItems.Add(i);
          }
        }
      }
    }

    /// <summary>
    /// The first matching branch wins. Coming-soon beats every type check, and a craftable player
    /// weapon gets the craft plate instead of the weapon plate. Anything that matches no branch
    /// becomes a weapon plate.
    /// </summary>
    private BaseItemPlate CreateItemPlate(StoreItemRef storeItem)
    {
      EntityRef item = storeItem.item;
      if (storeItem.Get_coming_soon())
      {
        return ComingSoonItemPlate.Create();
      }
      else if (storeItem is MysteryBoxRef || storeItem is ItemPackRef)
      {
        return MysteryBoxItemPlate.Create();
      }
      else if (item is PlayerWeaponRef && Env.store.CanBeCrafted(storeItem))
      {
        return CraftableItemPlate.Create();
      }
      else if (item is PlayerBodySkinRef)
      {
        return SkinItemPlate.Create();
      }
      else if(item is ClanWarFieldRef)
      {
        return ClanMapItemPlate.Create();
      }
      else if (item is TrapRef)
      {
        return TrapItemPlate.Create();
      }
      else
      {
        return WeaponItemPlate.Create();
      }
    }

    /// <summary>
    /// Collapses any number of messages into one Refresh on the next Update.
    /// </summary>
    private void RefreshOnNextUpdate()
    {
      _refreshOnNextUpdate = true;
    }

    /// <summary>
    /// Refreshes the content panels, the selected plate and every plate under Grid. Mystery box
    /// plates whose contents can no longer be added are removed, and the screen is then reopened.
    /// </summary>
    private void Refresh()
    {
      Array.ForEach(Contents, c => c.Refresh());
      if (_selectedItem != null)
      {
        _selectedItem.Refresh();
      }

      bool clearPlateCaches = false;
      Dictionary<int, StoreItemRef> plateItemsToRemove = new Dictionary<int, StoreItemRef>();
      for (int i = 0; i < Grid.childCount; i++)
      {
        BaseItemPlate thisComponent = Grid.GetChild(i).GetComponent<BaseItemPlate>();
        thisComponent.Refresh();
        if (thisComponent.Item is MysteryBoxRef)
        {
          List<MysteryBoxRef.MysteryBoxItem> items = (thisComponent.Item as MysteryBoxRef).items;
          IEnumerable<MysteryBoxRef.MysteryBoxItem> imp =
            items.Where(item => Env.store.CanBeAdded(Env.play.reference.Get<StoreItemRef>(item.storeItemId).item.id, string.Empty));
          if (imp.Count() == 0)
          {
            plateItemsToRemove.Add(_showedStoreItems.IndexOf(thisComponent.Item), thisComponent.Item);
            clearPlateCaches = true;
          }
        }
      }

      // Removing entries shifts later indices, but Reopen rebuilds every plate right afterwards.
      if (clearPlateCaches)
      {
        foreach (KeyValuePair<int, StoreItemRef> keyValuePair in plateItemsToRemove)
        {
          _showedStoreItems.Remove(keyValuePair.Value);
          RemovePlate(keyValuePair.Key);
        }
        Reopen();
      }
    }

    /// <summary>
    /// Lets each plate clear its own state. The GameObjects remain until the next PrepareScrollView
    /// destroys Grid's children.
    /// </summary>
    private void ClearCreatedPlates()
    {
      foreach (KeyValuePair<int, GameObject> keyValuePair in _createdPlates)
      {
        BaseItemPlate plate = keyValuePair.Value.GetComponent<BaseItemPlate>();
        if (plate != null)
        {
          plate.Clear();
        }
      }
    }

    private static void ClearReferenceCache()
    {
      currentlyAvailableMysteryBoxes = null;
      possiblePVPDrop = null;
    }

    /// <summary>
    /// Update stays off for the whole of Populate, so queued refreshes and selections run only once
    /// the list is complete.
    /// </summary>
    private IEnumerator ReOpenCoroutine(StoreItemRef addToInventory)
    {
      if (addToInventory != null)
      {
        _inventoryItems.Add(addToInventory);
      }
      DialogWait.ShowModal();
      EnableUpdates = false;
      yield return StartCoroutine(Populate());
      EnableUpdates = true;
      DialogWait.HideModal();
    }

    private PlayerWeaponDescriptor GetDescriptor()
    {
      return Env.player.GetWeapon(_sItemRef.item.id);
    }

    /// <summary>
    /// Uses background 0 for a selected item that is not a drone weapon and either cannot be
    /// crafted or is a body skin. Every other case uses background 1, including no selection.
    /// </summary>
    private void SetProperBackground()
    {
      SetBackground((_sItemRef != null && IsSupportDroneWeapon(_sItemRef) == false && (!Env.store.CanBeCrafted(_sItemRef) || IsPlayerBodySkin(_sItemRef)))?0:1);
    }

    private static bool IsPlayerBodySkin(StoreItemRef storeItemRef)
    {
      if ((storeItemRef != null) && storeItemRef.item is PlayerBodySkinRef)
      {
        return true;
      }
      return false;
    }

    private static bool IsSupportDroneWeapon(StoreItemRef storeItemRef)
    {
      if ((storeItemRef != null) && storeItemRef.item is SupportDroneWeaponRef)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Shows only the background at index num, so an out-of-range num hides them all. On one
    /// specific device model, StoreBackground2 is also moved to z = 1.
    /// </summary>
    private void SetBackground(int num)
    {
      for (int i = 0; i < Backgrounds.Length; ++i)
      {
        Backgrounds[i].SetActive(i == num);
        if (SystemInfo.deviceModel.Equals("Amazon KFTT"))
        {
          if (Backgrounds[i].name.Equals("StoreBackground2"))
          {
            Backgrounds[i].transform.position = new Vector3(Backgrounds[i].transform.position.x, Backgrounds[i].transform.position.y, 1.0f);
          }
        }
      }
    }

    /// <summary>
    /// Does nothing if a plate for this index already exists. Each plate is placed at index times
    /// CellWidth along x, so plates can be created in any order. Example: index 4 with a CellWidth
    /// of 200 lands at x = 800.
    /// </summary>
    private void CreatePlateByIndex(int index, int level)
    {
      if (_createdPlates.ContainsKey(index))
      {
        return;
      }
      StoreItemRef sf = _showedStoreItems[index];
      var itemPlate = CreateItemPlate(sf);
      GameObject component = itemPlate.gameObject;
      
      Utils.PlaceUnderAndApplyLayer(component, Grid);
      
      itemPlate.Init(sf, level);
      itemPlate.GetComponent<UIDragScrollView>().scrollView = ScrollView;
      itemPlate.transform.localPosition = Vector3.right * index * itemPlate.CellWidth;
      NGUIControlsLibrary.TabButton tb = component.GetComponent<NGUIControlsLibrary.TabButton>();
      _tabControl.AddButton(tb);
      _createdPlates.Add(index, component);
      return;
    }

    /// <summary>
    /// Builds plates within _pageSize on either side of the scroll index and removes created plates
    /// outside that range, except the first, last and selected ones. Example: 30 items, page size
    /// 7, bar 0.5 gives an index of (int)(0.5 × 29) = 14 and a range of 7 to 20, so _leftBorder is
    /// 7 and _rightBorder is 20.
    /// </summary>
    private void UpdateItemsPlates()
    {
      int level = Env.play.rules.GetPlayerLevel();
      int sizeIndex = (int)(ScrollBar.value * (_showedStoreItems.Count - 1));
      int left = Mathf.Max(sizeIndex - _pageSize, 0);
      int right = Mathf.Min(sizeIndex + _pageSize, _showedStoreItems.Count);
      for (int i = left; i < right; i++)
      {
        CreatePlateByIndex(i, level);
      }
      List<int> list = _createdPlates.Keys.ToList();
      for (int i = 0; i < list.Count; i++)
      {
        int currIndex = list[i];
        if (currIndex == 0 || currIndex == _showedStoreItems.Count - 1 || currIndex == _selectedItemIndex)
        {
          continue;
        }
        if (currIndex < left || currIndex >= right)
        {
          RemovePlate(currIndex);
        }
      }
      _leftBorder = left;
      _rightBorder = right - 1;
    }

    private void RemovePlate(int index)
    {
      GameObject go = null;
      if (_createdPlates.TryGetValue(index, out go))
      {
        _createdPlates.Remove(index);
        _tabControl.Items.Remove(go.GetComponent<NGUIControlsLibrary.TabButton>());
        go.GetComponent<UIElement>().Remove();
      }
    }

    /// <summary>
    /// Recomputes the window the same way as UpdateItemsPlates and compares it with the stored
    /// borders.
    /// </summary>
    private void UpdateBottomPanel()
    {
      int sizeIndex = (int)(ScrollBar.value * (_showedStoreItems.Count - 1));
      int left = Mathf.Max(sizeIndex - _pageSize, 0);
      int right = Mathf.Min(sizeIndex + _pageSize, _showedStoreItems.Count);
      if (right > _rightBorder || left < _leftBorder)
      {
        UpdateItemsPlates();
      }
    }

    /// <summary>
    /// Destroys all plates and tab buttons, resets the scroll and selection index, and reloads the
    /// page size from reference data (default 7). It then creates the first and last plates, so the
    /// grid already spans the whole list.
    /// </summary>
    private void PrepareScrollView()
    {
      Grid.DestroyChildren();
      _tabControl.RemoveAllButtons();
      ScrollBar.value = 0f;
      _selectedItemIndex = 0;
      _createdPlates = new Dictionary<int, GameObject>();
      _pageSize = RefUtils.GetIntOrDefault(Env.play.reference, "store_screen_page_size", 7);
      int level = Env.play.rules.GetPlayerLevel();
      if (_showedStoreItems.Count > 0)
      {
        CreatePlateByIndex(0, level);
        CreatePlateByIndex(_showedStoreItems.Count - 1, level);
      }
      ScrollView.ResetPosition();
    }

    /// <summary>
    /// Keeps boxes whose category is in the store, that are available, and that are not hidden in
    /// the store.
    /// </summary>
    public static List<MysteryBoxRef> CacheMysteryBoxes()
    {
      List<MysteryBoxRef> cachedMysteryBoxes = new List<MysteryBoxRef>();
      foreach (MysteryBoxRef current in Env.play.reference.GetAll<MysteryBoxRef>())
      {
        if (!current.category.in_store)
        {
          continue;
        }
        if (!Env.store.IsItemAvailable(current))
        {
          continue;
        }
        if (Env.play.IsHiddenInStore(current))
        {
          continue;
        }
        cachedMysteryBoxes.Add(current);
      }
      return cachedMysteryBoxes;
    }

    /// <summary>
    /// Sends false first and then true only if the category is listed, so switching to any other
    /// category hides the plate.
    /// </summary>
    private void Show4thCurrencyPlate()
    {
      GameMessenger.Get<MessageFourthCurrencyVisibility>().Send(false);
      for (int i = 0; i < CategoriesFor4thCurrency.Length; i++)
      {
        if (displaySettings.categoryId == CategoriesFor4thCurrency[i])
        {
          GameMessenger.Get<MessageFourthCurrencyVisibility>().Send(true);
        }
      }
    }

    #endregion

    #region Fields

    public UIScrollView ScrollView;
    public Transform Grid;
    public UIScrollBar ScrollBar;
    public GameObject LeftArrow;
    public GameObject RightArrow;
    public LabelLocalization NothingAvailableLabel;
    /// <summary>
    /// Panels that show the selected item. Selection, refresh and deactivation are passed to each
    /// of them.
    /// </summary>
    public StoreScreenContent[] Contents;
    public DLCDownloadManager DownloadManager;
    public GameObject[] Backgrounds;
    public string[] CategoriesFor4thCurrency;

    /// <summary>
    /// Checked by Select(TabButton). Init sets it to true.
    /// </summary>
    private bool _selectionAllowed;
    private bool _refreshOnNextUpdate;
    /// <summary>
    /// Owned drone weapon entries, appended to the list by Populate.
    /// </summary>
    private List<StoreItemRef> _inventoryItems;
    private Func<StoreItemRef, bool> _filter;
    private Comparison<StoreItemRef> _comparing;
    private string _screenName;
    /// <summary>
    /// The last selected entry, kept across Populate calls so that a reopen can restore it.
    /// </summary>
    private StoreItemRef _sItemRef;
    private BaseItemPlate _selectedItem;
    private NGUIControlsLibrary.TabButton _selectedButton;
    private NGUIControlsLibrary.TabControl _tabControl;
    private BottomBoard.Category _bottomBoardCategory;
    private Zenmetor.UIAnimation.UIAnimationMoveHere _bottomAnimation;
    /// <summary>
    /// Pending selections, consumed and cleared by Update. An empty value means there is nothing
    /// pending.
    /// </summary>
    private string _selectOnNextUpdate;
    private string _selectStoreItemOnNextUpdate;
    private string _screenTitleLid;
    /// <summary>
    /// The ordered list that plates are built from. Plate positions and _createdPlates keys are
    /// indices into it.
    /// </summary>
    private List<StoreItemRef> _showedStoreItems = new List<StoreItemRef>();
    private ScrollViewAutoScroll _autoScroll;
    /// <summary>
    /// Invoked at the end of Populate and reset to null by Init.
    /// </summary>
    private Action _postPopulate;
    /// <summary>
    /// The range last built by UpdateItemsPlates, inclusive at both ends.
    /// </summary>
    private int _leftBorder;
    private int _rightBorder;
    private int _selectedItemIndex;
    /// <summary>
    /// Overwritten from reference data by PrepareScrollView.
    /// </summary>
    private int _pageSize = 7;
    /// <summary>
    /// Sparse, because only the window and the ends of the list have plates.
    /// </summary>
    private Dictionary<int, GameObject> _createdPlates = new Dictionary<int, GameObject>();
    private bool _enableUpdates = true;
    #endregion
  }
}
