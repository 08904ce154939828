/*
 * Lets the player pay a chosen currency toward the clan's daily contribution limit. Init turns the
 * inspector's currency list into lookups between currency type and localized name. The dropdown
 * offers only currencies the player can afford, and picking one shows that currency's content and
 * calls Refresh. Refresh rebuilds the filter, loads the daily limit and the amount already given
 * into the slider, then recomputes the preview of clan XP, currency cost, callback and widget
 * colours. Contribute recomputes the amount and asks the clan rules before sending.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(LocalizationComponent))]
    public class ClanContributionCurrencyPage : ClanContributionPage
    {
        /// <summary>
        /// Widgets recoloured together, one colour per available or unavailable state.
        /// </summary>
        [Serializable]
        public struct ColoredWidgetsItem
        {
            public UIWidget[] widgets;
            public Color color;
        }

        /// <summary>
        /// Inspector entry tying a currency type to its localization key and to the content shown
        /// while it is selected.
        /// </summary>
        [Serializable]
        public struct CurrencyMapItem
        {
            public string localizedName;
            public CountableItemType currencyType;
            public GameObject currencyContent;
        }

        public UIPopupList currencyFilter;
        public StepMarkSlider currencySlider;
        public LabelLocalization currencyLabel;

        private CountableItemType _selectedCurrency = CountableItemType.tc;
        private Dictionary<CountableItemType, string> _currencyNames = new Dictionary<CountableItemType, string>();
        /// <summary>
        /// Reverse of _currencyNames, used to turn the dropdown's label back into a currency type.
        /// </summary>
        private Dictionary<string, CountableItemType> _currencyTypesMap = new Dictionary<string, CountableItemType>();
        private Dictionary<CountableItemType, CurrencyMapItem> _currencyMapItemsDict = new Dictionary<CountableItemType, CurrencyMapItem>();

        /// <summary>
        /// Today's contribution limit in clan XP; the slider's normalized range is scaled by it.
        /// </summary>
        private long _currentMax;

        public CurrencyMapItem[] currencyMap = new CurrencyMapItem[0];

        public ColoredWidgetsItem[] availableItems = new ColoredWidgetsItem[0];
        public ColoredWidgetsItem[] unavailableItems = new ColoredWidgetsItem[0];

        public override void Init(Action<long, bool> cxpChangedCallback)
        {
            base.Init(cxpChangedCallback);

            if (currencyMap != null)
            {
                _currencyMapItemsDict.Clear();
                _currencyNames.Clear();
                _currencyTypesMap.Clear();

                foreach (CurrencyMapItem item in currencyMap)
                {
                    string itemString = Zenmetor.Localization.Strings.GetString(item.localizedName);
                    // Add throws on a repeated currency type or on two types sharing one localized
                    // name.
                    _currencyMapItemsDict.Add(item.currencyType, item);
                    _currencyNames.Add(item.currencyType, itemString);
                    _currencyTypesMap.Add(itemString, item.currencyType);
                }

                // strip data from inspector as late as possible
                currencyMap = null;
            }

            // The filter is built before HandleFilterChanged reads its value back.
            InitFilter();

            HandleFilterChanged();
        }

        public override void Activate()
        {
            base.Activate();
        }

        public override void Deactivate()
        {
            currencyFilter.Close();

            base.Deactivate();
        }

        public void SetCurrency(CountableItemType currencyType)
        {
            _selectedCurrency = currencyType;

            foreach (KeyValuePair<CountableItemType, CurrencyMapItem> item in _currencyMapItemsDict)
            {
                item.Value.currencyContent.SetActive(item.Key == currencyType);
            }

            Refresh();
        }

        public override string GetPageName()
        { 
            return "ClanContributionCurrencyPage";
        }

        public void HandleSliderChanged()
        {
            // Only the part above the already-contributed mark counts: with a limit of 500,
            // minValue 0.2 and value 0.6, 0.4 × 500 = 200 clan XP.
            float normalized = Mathf.Clamp01(currencySlider.value - currencySlider.minValue);

            long amount = (long)Math.Round(normalized * _currentMax);
            // Clan XP is converted into its cost in the selected currency, and affordability is
            // judged on that cost.
            long currency = Env.clan.rules.CalculateCurrencyFromClanXP(_selectedCurrency, amount);

            bool isContributionAvailable = Env.play.rules.HasEnoughCurrency(_selectedCurrency, currency);

           
            if (_cxpChangedCallback != null)
            {
                _cxpChangedCallback(amount, isContributionAvailable);
            }

            currencyLabel.nonLocalizedText = UIUtil.ToShortString(currency);
            UpdateColoredWidgets(isContributionAvailable);
        }

        public void HandleFilterChanged()
        {
            CountableItemType currencyType = CountableItemType.sc;

            if (_currencyTypesMap.Count > 0)
            {
                // Labels not in the map leave the selection unchanged.
                if (_currencyTypesMap.TryGetValue(currencyFilter.value, out currencyType))
                {
                    SetCurrency(currencyType);
                }
            }
        }

        public override void Contribute()
        {
            float normalized = Mathf.Clamp01(currencySlider.value - currencySlider.minValue);
            long amoung = (long)Math.Round(normalized * _currentMax);

            // The rules decide whether this amount may be sent. On Ok, the level-up popup is
            // created in the completion callback; any other result goes to the shared error
            // handler.
            ContributionResult.ResultType result = Env.clan.rules.GetCurrencyContributionAvailability(_selectedCurrency, amoung);

    		if (result == ContributionResult.ResultType.Ok)
    		{
    			Env.clan.ContributeCurrency(_selectedCurrency, amoung, () => ClanContributionLevelUp.Create());
    		}
    		else
    		{
                ClanContributionScreen.HandleContributionError(result);
    		}
        }

        public override void ClearSelection()
        {
            currencySlider.value = 0.0f;
        }

        public override void Refresh()
        {
            InitFilter();

            _currentMax = Env.clan.rules.GetCurrentContributionDailyLimit();

            currencySlider.markedSteps = (int) _currentMax;
            // The amount already given today becomes a fraction of the limit: 150 of 500 sets
            // minValue to 0.3, and anything past the limit clamps to 1.
            currencySlider.minValue = Mathf.Clamp01((float) Mathf.Max(0, (long) Env.clan.rules.GetContributedToday()) / _currentMax);
            // The value is reset and HandleSliderChanged reruns, so the label, colours and
            // callback match the new limit.
            currencySlider.value = 0.0f;
            currencySlider.ForceUpdate();

            HandleSliderChanged();
        }

        public void HandleCountableAmountChanged(string id, long amount)
        {
            // Only a change in the selected currency's balance affects the preview, so other
            // balance changes are ignored.
            if (id == CountableItem.id(_selectedCurrency))
            {
                Refresh();
            }
        }

        private void InitFilter()
        {
            int index = 0;

            currencyFilter.items.Clear();

            foreach (KeyValuePair<CountableItemType, string> item in _currencyNames)
            {
                // A currency is listed only if one clan XP costs a positive amount of it and the
                // player can pay that much.
                long value = Env.clan.rules.CalculateCurrencyFromClanXP(item.Key, 1);

                if (value > 0 && Env.play.rules.HasEnoughCurrency(item.Key, value))
                {
                    currencyFilter.items.Add(item.Value);

                    if (_selectedCurrency == item.Key)
                    {
                        // If the selected currency is not listed, index stays 0 and the first
                        // listed currency is chosen.
                        index = currencyFilter.items.Count - 1;
                    }
                }
            }

            // With nothing affordable, the sc entry is shown alone, so currencyMap has to include
            // sc.
            if (currencyFilter.items.Count == 0)
            {
                currencyFilter.items.Add(_currencyNames[CountableItemType.sc]);
            }

            currencyFilter.value = currencyFilter.items[index];
        }

        private void UpdateColoredWidgets(bool isContributionAvailable)
        {
            ColoredWidgetsItem[] array = isContributionAvailable ? availableItems : unavailableItems;
            ColoredWidgetsItem item;

            for (int i = 0; i < array.Length; ++i)
            {
                item = array[i];

                for (int j = 0; j < item.widgets.Count(); ++j)
                {
                    item.widgets[j].color = item.color;
                }
            }
        }
    }
}
