/*
 * Base for screens split into tabbed pages. A tab selection calls OnSelectTab with the page's
 * GameObject; it records the page name and calls Select, which switches only to a different page
 * whose content is available, deactivating every page and then activating the chosen one. While
 * the screen is active, TabControl.OnSelected stores the last chosen tab button for subclasses.
 */
using System;
using System.Collections.Generic;
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public abstract class PageScreen : BaseScreen
	{
		public TabControl TabControl;
		public List<ScreenPage> Pages;

		/// <summary>
		/// Stays null until the first selection, and is used to skip selecting the page already
		/// shown.
		/// </summary>
		protected ScreenPage _activePage;
		protected TabButton _currentTabButton;
		/// <summary>
		/// Set before Select runs, so GetScreenName overrides that use it report the newly chosen
		/// page.
		/// </summary>
		protected string _pageName = string.Empty;

		public virtual Boolean IsPageContentAvalaible(ScreenPage page)
		{
			return true;
		}

		public void OnSelectTab(GameObject pageGo)
		{
			ScreenPage page = pageGo.GetComponent<ScreenPage>();
			_pageName = page.GetPageName();
			Select(page);
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			DisableAllPages();
			// The handler added here is removed in OnDeactivate, so it is not registered twice on
			// reactivation.
			TabControl.OnSelected += SaveCurrentTabButton;
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			TabControl.OnSelected -= SaveCurrentTabButton;
		}

		protected virtual void Select(ScreenPage page)
		{
			if (_activePage != page && IsPageContentAvalaible(page))
			{
				if (_activePage != null)
				{
					// Navigation is logged only when moving away from an earlier page, not on the
					// first selection.
					Env.gameAnalytics.NAV__NAVIGATION(GetScreenName());
				}
				_activePage = page;
				DisableAllPages();
				page.Activate();
			}
		}

		protected void EnableAllPages()
		{
			foreach (ScreenPage page in Pages)
			{
				page.Activate();
			}
		}

		protected void DisableAllPages()
		{
			foreach (ScreenPage page in Pages)
			{
				page.Deactivate();
			}
		}

		protected void SetEnableTabButtons(Boolean enable)
		{
			foreach (TabButton tabButton in TabControl.Items)
			{
				SetEnableTabButton(enable, tabButton);
			}
		}

		protected void SetEnableTabButton(Boolean enable, TabButton tabButton)
		{
			// Every UIButton component on the tab is toggled, not just the first one.
			var uiButtons = tabButton.GetComponents<UIButton>();
			foreach (UIButton uiButton in uiButtons)
			{
				uiButton.SetEnabled(enable);
			}
		}

		private void SaveCurrentTabButton(TabButton button)
		{
			_currentTabButton = button;
		}
	}
}
