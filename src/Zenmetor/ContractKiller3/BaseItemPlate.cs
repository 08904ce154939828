/*
 * Base for store item plates that holds the item and its level and keeps an optional sale or promo
 * badge in step with the item. Init stores the item and calls the virtual Refresh, which
 * subclasses extend and which reaches RefreshSale. The same Refresh runs on override changes and
 * in-app purchases once Start has subscribed to those messages, and OnDestroy drops every
 * subscription. When a badge is shown, RefreshSale computes the seconds until the earliest price
 * patch ends, and Update counts that value down each frame into the badge timer.
 */
using Zenmetor.ContractKiller3.Model;
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BaseItemPlate : UIElement
		, Message.ISubscriber
		, MessageIAPPurchaised.ISubscriber
		, MessageOverrideChanged.ISubscriber
	{
		public StoreItemRef Item { get; private set; }

		public int CellWidth;
		public BadgeVisualWithTimer Badge;

		protected int _level;
		protected bool _isOnSale;
		protected bool _isWithBadge;
		protected double _timerSeconds;

		public virtual void Selected(bool isSelected)
		{
		}

		public virtual void Init(StoreItemRef itemRef, int level)
		{
			Item = itemRef;
			_level = level;

			Refresh();
		}

		public void OnOverrideChanged()
		{
			Refresh();
		}

		public void OnIAPPurchaised()
		{
			Refresh();
		}

		public virtual void Refresh()
		{
			RefreshSale();
		}

		public virtual void RefreshSale()
		{
			// -1 means no countdown, because Update only ticks a positive value.
			_timerSeconds = -1;
			_isOnSale = Env.play.IsOnSale(Item.item, Item.item, Item);
			_isWithBadge = Env.play.IsWithItemBadge(Item.item, Item.item, Item);

			if(Badge == null) { return; }

			// With neither a sale nor a badge, the empty text makes the badge hide itself.
			if(!_isOnSale && !_isWithBadge)
			{
				Badge.Refresh(null, null, null);
			}
			else
			{
				string labelBadgeText = Item.Get_lid_badge_text();
				// The badge text is a format string filled with the sale percent. Without a text
				// id, the empty string hides the badge.
				string labelBadgeTextFormatted = !string.IsNullOrEmpty(labelBadgeText) ? Zenmetor.Localization.Strings.GetStringFormat(labelBadgeText, Item.Get_sale_percent()) : string.Empty;

				string backBadgeColor = Item.Get_badge_color();
				string textBadgeColor = Item.Get_badge_text_color();
				Badge.Refresh(labelBadgeTextFormatted, backBadgeColor, textBadgeColor);

				// смотрим, когда когда сбрасываются патчи - и ставим таймер на этот же момент
				// можно, конечно, патчи искать, но поскольку в них нет дат старта, а есть только дата конца, то проще через таймеры сделать,  т.е. на конец действия патчей

				DateTime dEnd = DateTime.MaxValue;

				var patchSC = Env.play.reference.GetPatchForProperty(Item.id, "new_price_SC");

				if(patchSC != null)
				{
					dEnd = patchSC.timeRange.end;
				}

				var patchHC = Env.play.reference.GetPatchForProperty(Item.id, "new_price_HC");

				if(patchHC != null)
				{
					// Keeps the earliest end among the patched prices, so ends one and two hours
					// away give the one-hour end.
					dEnd = LangUtils.GetEarliestDateTime(dEnd, patchHC.timeRange.end);
				}

				var patchTC = Env.play.reference.GetPatchForProperty(Item.id, "new_price_TC");

				if(patchTC != null)
				{
					dEnd = LangUtils.GetEarliestDateTime(dEnd, patchTC.timeRange.end);
				}

				bool bHaveTimer = dEnd != DateTime.MaxValue;

				if(bHaveTimer)
				{
					// The remaining time is shifted by the override delta and measured against
					// server time. For example, an end 90.7 s away gives 90.7.
					TimeSpan diff = dEnd + Env.overrides.Delta - Env.serverTime.UtcNow;

					_timerSeconds = diff.TotalSeconds;
				}

				Badge.Timer.gameObject.SetActive(bHaveTimer);
			}
		}

		public virtual void Clear()
		{
		}

		protected virtual void Start()
		{
			GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
			GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);
		}

		protected virtual void Update()
		{
			if(Badge != null && Badge.Timer.gameObject.activeInHierarchy && _timerSeconds > 0)
			{
				_timerSeconds -= Time.deltaTime;

				// The seconds are truncated for display, so 90.7 shows as 90. Once the value
				// reaches zero or below, ticking stops.
				Badge.UpdateTimer((int)_timerSeconds);
			}
		}

		protected virtual void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}
	}
}
