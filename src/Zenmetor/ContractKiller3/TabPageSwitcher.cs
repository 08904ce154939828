/*
 * Shows only the page in tabPages whose index matches the selected tab of the required TabControl.
 * Start subscribes to selection and enables the control. It then deselects and reselects the
 * initial item and applies that item's page directly.
 */
using System.Collections.Generic;
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(TabControl))]
    public class TabPageSwitcher : MonoBehaviour
    {
        public List<GameObject> tabPages = new List<GameObject>();
        private TabControl _tabControl;

        void Awake()
        {
        }

        void Start()
        {
            _tabControl = GetComponent<TabControl>();
            _tabControl.OnSelected += OnSelected;
            _tabControl.IsEnabled = true;

            if (_tabControl.InitiallySelectedItem != null)
            {
                _tabControl.InitiallySelectedItem.SetSelected(false);
                _tabControl.SelectItem(_tabControl.InitiallySelectedItem, true, true);
            }
            OnSelected(_tabControl.InitiallySelectedItem);
        }

        private void OnSelected(TabButton btn)
        {
            // A tab without a page at the same index leaves the pages as they are; for index 1
            // with three pages, only tabPages[1] stays active.
            var index = _tabControl.Items.IndexOf(btn);
            if (index < 0)
            {
                return;
            }

            if (index >= tabPages.Count)
            {
                return;
            }

            for (int i = 0; i < tabPages.Count; i++)
            {
                tabPages[i].SetActive(i == index);
            }
        }
    }
}
