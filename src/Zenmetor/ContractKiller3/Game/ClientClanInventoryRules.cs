/*
 * Keeps the client's copy of the clan inventory in step with the server, both from server pushes
 * and from the player's own equip and buy commands. The constructor subscribes to processed server
 * pushes, and ShutDown must be called to detach that handler. Each push is dropped when pushes are
 * not accepted or when it is older than the last inventory state update; otherwise its subject
 * picks one of three updates. Equip and buy show a modal wait dialog, send a command, apply the
 * result locally on success and show warnings otherwise. The overrides add messenger
 * notifications, analytics and clan chat on top of the base rules.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Crittercism;
using Zenmetor.JSON;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Gluon;
using Services;

namespace Zenmetor.ContractKiller3.Game
{
  public class ClientClanInventoryRules : ClanInventoryRules
  {
    /// <summary>
    /// The subscription made here keeps this instance receiving pushes until ShutDown removes it,
    /// so every created instance needs a matching ShutDown call.
    /// </summary>
    public ClientClanInventoryRules(PlayRules playRules, ClanRules clanRules, ClanWarsDefenderRules defenderRules, StoreRules storeRules, IClanInventoryListener clanInventoryListener)
      : base(playRules, clanRules, defenderRules, storeRules, clanInventoryListener)
    {
      Env.serverPushes.pushProcessed += OnPushReceived;
    }

    public void ShutDown()
    {
      Env.serverPushes.pushProcessed -= OnPushReceived;
    }

    private void OnPushReceived(ServerPushPacket packet)
    {
      if (!Env.clan.pushesAccepted)
      {
        return;
      }

      // A push sent before the last full inventory state update is ignored, so that older data is
      // not applied on top of newer state.
      if (packet.sendTime < Env.clan.lastClanInventoryStateUpdate)
      {
        return;
      }

      try
      {
        // An empty body has nothing to decode, so the push is dropped without any event.
        if (string.IsNullOrEmpty(packet.body))
        {
          return;
        }

        switch (packet.subject)
        {
          case "ClanInventoryChanged_Push":
            ClanInventoryAddItemBody inventoryChangeData = JSONCodec.Decode<ClanInventoryAddItemBody>(packet.body, "Zenmetor.ContractKiller3.Game.Server.");
            // The amount is passed on as a long, but the countable path in AddBoughtClanItem casts
            // it to int.
            AddBoughtClanItem(_playRules.reference.Get<EntityRef>(inventoryChangeData.itemId), inventoryChangeData.amount);
            break;

          case "ClanMapChanged_Push":
            ClanInventoryEquipMapBody mapChangedData = JSONCodec.Decode<ClanInventoryEquipMapBody>(packet.body, "Zenmetor.ContractKiller3.Game.Server.");
            // The defenders setup is stored before the map is equipped, and the update event is
            // raised last, so listeners see both changes together.
            GetClanInventory().SetMapDefendersSetup(mapChangedData.defenders);
            EquipMapToBase(mapChangedData.equippedMapId);
            LangUtils.InvokeEvent(Env.clan.clanInventoryUpdated);
            break;

          case "ClanInventoryCraft_Push":
            ClanInventoryCraftItemBody crafContent = JSONCodec.Decode<ClanInventoryCraftItemBody>(packet.body, "Zenmetor.ContractKiller3.Game.Server.");
            // This takes the first store item that has this item id and a non-empty recipe id. If
            // there is none, nothing is consumed or added, but the update event is still raised.
            StoreItemRef storeItemRef = _playRules.reference.GetAll<StoreItemRef>().Find(i => i.item.id == crafContent.itemId && !string.IsNullOrEmpty(i.Get_recipe_id()));
            if (storeItemRef != null)
            {
              CraftRecipeRef recipeRef = _playRules.reference.Get<CraftRecipeRef>(storeItemRef.Get_recipe_id());
              if (_storeRules.IsEnoughIngredients(recipeRef))
              {
                _storeRules.ConsumeIngredients(recipeRef);
              }
              else
              {
                // When ingredients are short, each one loses min(held, required). For example,
                // holding 3 of a part the recipe needs 5 of consumes 3 and leaves 0, so counts
                // never go below zero.
                foreach (var ingredient in recipeRef.ingredients)
                {
                  long consumedAmount = Math.Min(GetClanInventory().GetCountableItemsCount(ingredient.craftPartId), (long)ingredient.amount);
                  if (consumedAmount > 0)
                  {
                    GetClanInventory().ConsumeCountableItem(ingredient.craftPartId, consumedAmount);
                  }
                }
              }
              // The crafted item is added whether the ingredients were fully or only partly
              // consumed.
              _storeRules.AddStoreItemGeneric(storeItemRef, false, false, EventSource.Craft);
            }
            LangUtils.InvokeEvent(Env.clan.clanInventoryUpdated);
            break;
        }
      }
      catch (Exception e)
      {
        // Changes applied before the exception are kept, and the inventory is re-synced from the
        // server instead of being rolled back.
        Crittercism.Crittercism.LogHandledException(e);
        // no rolllback, just sync
        SyncClanInventory();
      }
    }

    /// <summary>
    /// Only map and countable references are handled, and any other type is ignored. Countables go
    /// through the Impl path, so a pushed purchase posts no clan chat message.
    /// </summary>
    private void AddBoughtClanItem(EntityRef item, long amount)
    {
      if (item is ClanWarFieldRef)
      {
        AddBoughtBaseMap(item.id, EventSource.ClanStore);
      }
      else if (item is ICountableRef)
      {
        AddBoughtCountableImpl(item.id, (int)amount, EventSource.ClanStore);
      }
    }

    public void EquipMapToBase(string mapId, Action onSuccessFinish, Action<ClanWarRules.ErrorCode> onFail)
    {
      // The modal dialog and the disabled auto resolver are restored at the end of the response
      // callback for every error code.
      DialogWait.ShowModal();
      Env.netflow.DisableAutoResolver();

      // This is shown as the callback of the membership and access warnings, and it re-reads clan
      // status behind its own modal dialog.
      Action updateClanState = delegate
      {
        DialogWait.ShowModal();
        // smart fix problem with notInClan
        Env.clan.ForceUpdateStatus(DialogWait.HideModal, DialogWait.HideModal);
      };

      Env.cgs.SendCmd_equipClanBaseMap(new Cmd_equipClanBaseMap.Request.Parameters { itemId = mapId }, delegate(Cmd_equipClanBaseMap.Response response)
      {
        switch (response.error)
        {
          case ClanWarRules.ErrorCode.NO_ERROR:
            // This calls the one-argument override, so the MessageItemEquipped notification is
            // sent too.
            this.EquipMapToBase(mapId);
            _clanState.clanInventory.SetMapDefendersSetup(response.mapDefendersSetups);
            LangUtils.InvokeEvent(onSuccessFinish);
            break;
          case ClanWarRules.ErrorCode.NOT_IN_CLAN:
            ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_HAVE_NO_CLAN_ALREADY, updateClanState);
            LangUtils.InvokeEvent(onFail, response.error);
            break;
          case ClanWarRules.ErrorCode.INVALID_ACCESS_LEVEL:
            ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_EQUIP_CLAN_BASE_MAP_INVALID_ACCESS_LEVEL, updateClanState);
            LangUtils.InvokeEvent(onFail, response.error);
            break;
          // After a warning, an already equipped map is handled like a success, with the server's
          // defenders setup stored and onSuccessFinish invoked.
          case ClanWarRules.ErrorCode.ALREADY_EQUIPPED:
            ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_EQUIP_CLAN_BASE_MAP_ALREADY_EQUIPPED);
            EquipMapToBase(mapId);
            _clanState.clanInventory.SetMapDefendersSetup(response.mapDefendersSetups);
            LangUtils.InvokeEvent(onSuccessFinish);
            break;
          // A locked base reports failure without showing any dialog.
          case ClanWarRules.ErrorCode.BASE_LOCKED:
            LangUtils.InvokeEvent(onFail, response.error);
            break;
          default:
            // An unknown error re-syncs both the clan state and the inventory, because the local
            // state can no longer be relied on.
            ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.MAP_EQUIP_UNKNOWN_ERROR);
            SyncClan();
            SyncClanInventory();
            LangUtils.InvokeEvent(onFail, response.error);
            break;
        }
        Env.netflow.EnableAutoResolver();
        DialogWait.HideModal();
      });
    }

    public void BuyClanItem(StoreItemRef store, CountableItemType currency, long price, bool withConversion)
    {
      DialogWait.ShowModal();
      // The clan purchase is sent only after the pending operations queue has been flushed.
      Env.netflow.FlushOperationsQueue(delegate
      {
        Env.cgs.SendCmd_buyClanItem(new Cmd_buyClanItem.Request.Parameters { itemId = store.id, currencyType = currency, currencyAmount = price, withConversion = withConversion }, delegate(Cmd_buyClanItem.Response response)
        {
          switch (response.status)
          {
            case Cmd_buyClanItem.Response.Status.SUCCESS:
              // The currency is deducted locally only after the server reports success, using the
              // tier-1 coefficients, and then the item is added through the single-argument
              // BuyClanItem.
              _playRules.ConsumeCurrency(store, currency, price, withConversion, _playRules.GetCoeffsByTier(1f), null, null);
              BuyClanItem(store);
              Env.gameAnalytics.ECO__ITEM_SOURCE(store, EventSource.ClanStore);
              break;
            case Cmd_buyClanItem.Response.Status.NOT_IN_CLAN:
              Action updateClanState = delegate
              {
                DialogWait.ShowModal();
                // smart fix problem with notInClan
                Env.clan.ForceUpdateStatus(DialogWait.HideModal, DialogWait.HideModal);
              };
              ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_HAVE_NO_CLAN_ALREADY, updateClanState);
              break;
            // The warning's callback triggers the inventory re-sync.
            case Cmd_buyClanItem.Response.Status.CANT_ADD_ITEM:
              ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_ADD_CLAN_ITEM_FAIL_TO_SYNCHRONIZE, SyncClanInventory);
              break;
          }
          Env.netflow.EnableAutoResolver();
          DialogWait.HideModal();
        });
      });
    }

    public override bool AddStoreItem(StoreItemRef storeItem, bool fromIap, bool withAnalytic, EventSource eventSource, string sourceOverride)
    {
      if (!base.AddStoreItem(storeItem, fromIap, withAnalytic, eventSource, sourceOverride))
      {
        return false;
      }
      // Analytics are sent only when the base call added the item and withAnalytic is set.
      if (withAnalytic)
      {
        Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem, eventSource, sourceOverride, null, null);
      }
      return true;
    }

    private void SyncClanInventory()
    {
      // The equipped base map id is read inside the callback, so it comes from the freshly synced
      // inventory.
      Env.clan.SyncClan(ClanService.SyncState.CLAN_INVENTORY, delegate
      {
        Env.clan.SyncClan(new List<string>
        {
          GetClanInventory().GetEquippedBaseMap()
        });
      });
    }

    private void SyncClan()
    {
      Env.clan.SyncClan(ClanService.SyncState.CLAN_STATE);
    }

    public override void EquipMapToBase(string mapId)
    {
      base.EquipMapToBase(mapId);
      // The base change is applied before the messenger is notified.
      GameMessenger.Get<MessageItemEquipped>().Send(mapId);
    }

    protected override void AddBoughtBaseMap(string mapId, EventSource eventSource)
    {
      base.AddBoughtBaseMap(mapId, eventSource);
      GameMessenger.Get<MessageClanMapAdded>().Send(mapId);
    }

    public override void AddBoughtCountable(string countableId, long amount, EventSource eventSource)
    {
      // Unlike the push path, this public path also posts a clan chat message about the part.
      AddBoughtCountableImpl(countableId, amount, eventSource);
      SendClanChatOfAddMapPart(countableId);
    }

    private void AddBoughtCountableImpl(string countableId, long amount, EventSource eventSource)
    {
      base.AddBoughtCountable(countableId, amount, eventSource);
      GameMessenger.Get<MessageCountableAmountChanged>().Send(countableId, amount);
    }

    private void SendClanChatOfAddMapPart(string partId)
    {
      // Only the first linked store item is checked, and a chat message is sent only when that
      // item is a clan war map.
      ClanCraftPartRef crafPartRef = _playRules.reference.Get<ClanCraftPartRef>(partId);
      if (crafPartRef != null && crafPartRef.linkedStoreItems.Count > 0)
      {
        StoreItemRef storeItemRef = crafPartRef.linkedStoreItems[0];
        ClanWarFieldRef mapRef = storeItemRef.item as ClanWarFieldRef;
        if (mapRef != null)
        {
          string mapName = Strings.GetString(mapRef.lid);
          long currentMapPartAmount = GetClanInventory().GetCountableItemsCount(crafPartRef.id);
          int needMapPartsAmount = Env.play.GetSumIngedientsCount(storeItemRef.craftRecipe);
          // The parts still needed are the recipe's ingredient total minus the parts held, floored
          // at 0. For example, a total of 10 with 7 held gives 3 and the partial message, while 10
          // or more held gives 0 and the last-part message.
          int needCountOfPartsToComplete = (int)(needMapPartsAmount - currentMapPartAmount);
          needCountOfPartsToComplete = Math.Max(0, needCountOfPartsToComplete);
          var chatMessage = string.Empty;
          if (needCountOfPartsToComplete > 0)
          {
            chatMessage = Strings.GetStringFormat("LID_CHAT_CLAN_MAP_PART_PURCHASE", Gluon.Instance.playerInfo.nickName, mapName, needCountOfPartsToComplete);
          }
          else
          {
            chatMessage = Strings.GetStringFormat("LID_CHAT_CLAN_MAP_LAST_PART_PURCHASE", Gluon.Instance.playerInfo.nickName, mapName);
          }
          Env.chat.SendClanChatNotification(chatMessage, true);
        }
      }
    }

    /// <summary>
    /// This posts the map-complete message when the map id resolves to a reference, and does
    /// nothing otherwise.
    /// </summary>
    public void SendClanChatOfAddMap(string mapId)
    {
      ClanWarFieldRef mapRef = _playRules.reference.Get<ClanWarFieldRef>(mapId);
      if (mapRef != null)
      {
        string mapName = Strings.GetString(mapRef.lid);
        string chatMessage = Strings.GetStringFormat("LID_CHAT_CLAN_MAP_COMPLETE", Gluon.Instance.playerInfo.nickName, mapName);
        Env.chat.SendClanChatNotification(chatMessage, true);
      }
    }
  }
}
