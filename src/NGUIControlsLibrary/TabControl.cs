using System;
using System.Collections.Generic;
using UnityEngine;

namespace NGUIControlsLibrary
{
	/// <summary>
	/// A row of tab buttons of which one (or none) is selected. The buttons are the TabButtons
	/// below it and those added with AddButton; clicking one selects it while the control is
	/// enabled, and OnSelected tells the screen which tab was chosen.
	/// </summary>
	public class TabControl : MonoBehaviour
	{
		/// <summary>
		/// The tab a screen selects when it opens.
		/// </summary>
		public TabButton InitiallySelectedItem;

		public event Action<TabButton> OnSelected;

		private List<TabButton> _items;
		private TabButton _selectedItem;
		private bool _isEnabled = true;

		public List<TabButton> Items
		{
			get
			{
				EnsureItems();
				return _items;
			}
		}

		/// <summary>
		/// Setting it selects that tab and raises OnSelected.
		/// </summary>
		public TabButton SelectedItem
		{
			get { return _selectedItem; }
			set { SelectItem(value, true); }
		}

		/// <summary>
		/// While false, clicks on the tabs are ignored; code can still select.
		/// </summary>
		public bool IsEnabled
		{
			get { return _isEnabled; }
			set { _isEnabled = value; }
		}

		/// <summary>
		/// Selects the tab (null selects none) and raises OnSelected when notify is set. Selecting
		/// the tab that is already selected changes nothing unless force is set.
		/// </summary>
		public void SelectItem(TabButton item, bool notify, bool force = false)
		{
			if (item == _selectedItem && !force && (item == null || item.IsSelected))
			{
				return;
			}

			_selectedItem = item;
			foreach (TabButton button in Items)
			{
				if (button != null)
				{
					button.SetSelected(button == item);
				}
			}
			if (item != null && !Items.Contains(item))
			{
				item.SetSelected(true);
			}

			if (notify && OnSelected != null)
			{
				OnSelected(item);
			}
		}

		public void AddButton(TabButton button)
		{
			if (button == null)
			{
				return;
			}
			EnsureItems();
			Register(button);
		}

		/// <summary>
		/// Forgets every tab and the selection (the buttons' objects are left as they are).
		/// </summary>
		public void RemoveAllButtons()
		{
			if (_items == null)
			{
				_items = new List<TabButton>();
			}
			foreach (TabButton button in _items)
			{
				if (button != null && button.control == this)
				{
					button.control = null;
				}
			}
			_items.Clear();
			_selectedItem = null;
		}

		/// <summary>
		/// The tabs below the control are its first items, in their order.
		/// </summary>
		private void EnsureItems()
		{
			if (_items != null)
			{
				return;
			}
			_items = new List<TabButton>();
			foreach (TabButton button in GetComponentsInChildren<TabButton>(true))
			{
				Register(button);
			}
		}

		private void Register(TabButton button)
		{
			if (!_items.Contains(button))
			{
				_items.Add(button);
			}
			button.control = this;
			button.SetSelected(button == _selectedItem);
		}

		/// <summary>
		/// A click on one of the tabs.
		/// </summary>
		internal void OnButtonClicked(TabButton button)
		{
			if (!_isEnabled)
			{
				return;
			}
			SelectItem(button, true);
		}
	}
}
