/*
 * Shows a modal reward dialog for a received craft part. A static Create picks the skin or weapon
 * layout, loads the prefab and fills the labels through one of the InitAs methods. It then sets
 * the icon and close callback, decides whether the go-to button is visible, and calls Init. The
 * InitAs methods also store a navigation action in _onGoTo, which only OnGoToTapped runs. Both tap
 * handlers destroy the dialog before running their callbacks.
 */
using System;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class CraftPartRewardDialog: ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/CraftPartRewardDialog";
        public LabelLocalization Title;
        public LabelLocalization Text;
        public LabelLocalization Text2;
        public StoreItemIcon Icon;
        public UnityEngine.Transform CraftProgressOffset;
        public UnityEngine.GameObject GoToButton;
        public LabelLocalization GoToButtonLabel;
        
        /// <summary>
        /// Callback run after either button destroys the dialog. The Create methods set it after
        /// the InitAs call.
        /// </summary>
        private Action _onClose;
        /// <summary>
        /// Navigation action built by whichever InitAs method was chosen at creation. Only
        /// OnGoToTapped runs it.
        /// </summary>
        private Action _onGoTo;

        /// <summary>
        /// Entry point. Body skin parts go to CreateSkinPart and all other parts go to the
        /// weapon-oriented Create; both pass the amount carried on the store item. The cast expects
        /// item.item to be a CraftPartRef.
        /// </summary>
        public static CraftPartRewardDialog Create(StoreItemRef item, bool goToCraftButton, Action onClose = null)
        {
            if ((item.item as CraftPartRef).IsBodySkinPart())
                return CreateSkinPart(item, item.amount, goToCraftButton, onClose);
            return Create(item, item.amount, goToCraftButton, onClose);
        }
        
        public static CraftPartRewardDialog CreateSkinPart(StoreItemRef item, int amount, bool goToCraftButton, Action onClose)
        {
            var craftPartRewardDialog = ModalDialog.CreateFrom(RESOURCE_PATH) as CraftPartRewardDialog;

            var part = item.item as CraftPartRef;
            // Picks the first linked store item that wraps a PlayerBodySkinRef. That item, not the
            // part, drives the title, the craft progress and the store category.
            var skinStoreItem = part.linkedStoreItems.Find(i => i.item is PlayerBodySkinRef);
            if (skinStoreItem != null)
            {
                craftPartRewardDialog.InitAsSkinPart(skinStoreItem, part, amount);
            }
            else
            {
                skinStoreItem = part.linkedStoreItems.FirstOrDefault();
                craftPartRewardDialog.InitAsCommonPart(part, item);
                // A part with no linked skin has nowhere to navigate to, so the go-to button is
                // forced off whatever the caller passed.
                goToCraftButton = false;
            }

            // While the tutorial is in progress, the go-to button stays hidden even when it would
            // otherwise be shown.
            bool isScriptedBattle = Env.play.rules.gameState.TutorialData.InProgress();
            
            // The icon shows the reward item itself (the part), whichever layout was chosen.
            UIUtil.InitItemIconWithStoreItem(craftPartRewardDialog.Icon, item, null);
            craftPartRewardDialog._onClose = onClose;
            craftPartRewardDialog.GoToButton.SetActive(goToCraftButton && !isScriptedBattle);

            
            // Init runs last, after all labels, callbacks and button state are set.
            craftPartRewardDialog.Init();
            return craftPartRewardDialog;
        }
        
        /// <summary>
        /// Same flow as CreateSkinPart, but it looks for a linked PlayerWeaponRef and uses the
        /// weapon layout. Parts without one fall back to the common layout with no go-to button.
        /// </summary>
        public static CraftPartRewardDialog Create(StoreItemRef item, int amount, bool goToCraftButton, Action onClose)
        {
            var craftPartRewardDialog = ModalDialog.CreateFrom(RESOURCE_PATH) as CraftPartRewardDialog;

            var part = item.item as CraftPartRef;
            var weaponStoreItem = part.linkedStoreItems.Find(i => i.item is PlayerWeaponRef);
            if (weaponStoreItem != null)
            {
                craftPartRewardDialog.InitAsWeaponPart(weaponStoreItem, part, amount);
            }
            else
            {
                weaponStoreItem = part.linkedStoreItems.FirstOrDefault();
                craftPartRewardDialog.InitAsCommonPart(part, item);
                goToCraftButton = false;
            }

            bool isScriptedBattle = Env.play.rules.gameState.TutorialData.InProgress();
            
            UIUtil.InitItemIconWithStoreItem(craftPartRewardDialog.Icon, item, null);
            craftPartRewardDialog._onClose = onClose;
            craftPartRewardDialog.GoToButton.SetActive(goToCraftButton && !isScriptedBattle);

            
            craftPartRewardDialog.Init();
            return craftPartRewardDialog;
        }

        public void InitAsSkinPart(StoreItemRef skinStoreItem, CraftPartRef part, int amount)
        {
            Title.nonLocalizedText = Strings.GetString(skinStoreItem.Get_lid());
            Text.nonLocalizedText = Strings.GetStringFormat("LID_SKIN_PART_RECEIVED", amount);
            
            // A craftable skin gets a progress plate, parented under CraftProgressOffset, that
            // shows the newly received amount. Otherwise Text2 reports the skin as already crafted
            // and no plate is made.
            bool canBeCrafted = Env.store.CanBeCrafted(skinStoreItem);
            if (canBeCrafted)
            {
                var craftProgressPlate = CraftProgressPlate.Create(CraftProgressOffset);
                craftProgressPlate.Init(skinStoreItem, amount);
            }
            else
            {
                Text2.nonLocalizedText = Strings.GetString("LID_ALREADY_CRAFTED");
            }
                    
                    
            GoToButtonLabel.nonLocalizedText = Strings.GetString("LID_GO_TO_BODY_SKIN_CRAFT");
            // Opens the store on the skin's category. It switches screens when a ScreensManager
            // already exists, and otherwise starts the screen stack from StoreScreen. The captured
            // skinStoreItem is read only when the button is tapped.
            _onGoTo = () =>
            {
                if (ScreensManager.Exists())
                {
                    ScreensManager.Instance.SwitchTo<StoreScreen>(
                        (s) => { StoreScreen.SetupAsDefault(skinStoreItem.category_id); }
                    );
                }
                else
                {
                    ScreensManager.StartFrom<StoreScreen>(
                        (s) => { StoreScreen.SetupAsDefault(skinStoreItem.category_id); }
                    );
                }
            };
        }
        
        public void InitAsWeaponPart(StoreItemRef weaponStoreItem, CraftPartRef part, int amount)
        {
            Title.nonLocalizedText = Strings.GetString((weaponStoreItem.item as PlayerWeaponRef).lid);
            Text.nonLocalizedText = Strings.GetStringFormat("LID_WEAPON_PART_RECEIVED", amount);
            
            bool canBeCrafted = Env.store.CanBeCrafted(weaponStoreItem);
            if (canBeCrafted)
            {
                var craftProgressPlate = CraftProgressPlate.Create(CraftProgressOffset);
                craftProgressPlate.Init(weaponStoreItem, amount);
            }
            else
            {
                Text2.nonLocalizedText = Strings.GetString("LID_ALREADY_CRAFTED");
            }
                    
                    
            GoToButtonLabel.nonLocalizedText = Strings.GetString("LID_GO_TO_WEAPON_CRAFT");
            // Same as the skin action, but it calls SetupAsCraft, so the store opens in its craft
            // view for the weapon's category.
            _onGoTo = () =>
            {
                if (ScreensManager.Exists())
                {
                    ScreensManager.Instance.SwitchTo<StoreScreen>(
                        (s) => { StoreScreen.SetupAsCraft(weaponStoreItem.category_id); }
                    );
                }
                else
                {
                    ScreensManager.StartFrom<StoreScreen>(
                        (s) => { StoreScreen.SetupAsCraft(weaponStoreItem.category_id); }
                    );
                }
            };
        }
        
        /// <summary>
        /// The common layout leaves Title untouched. It shows the amount and the part's own name
        /// and uses the generic craft button label.
        /// </summary>
        public void InitAsCommonPart(CraftPartRef part, StoreItemRef storeItem)
        {
            Text.nonLocalizedText = Strings.GetStringFormat("LID_PART_RECEIVED", storeItem.Get_amount());
            Text2.nonLocalizedText = Strings.GetString(storeItem.Get_lid());
            
            GoToButtonLabel.nonLocalizedText = Strings.GetString("LID_GO_TO_CRAFT");
            _onGoTo = () =>
            {
                if (ScreensManager.Exists())
                {
                }
            };
        }

        public void OnClaimTapped()
        {
            // The dialog is destroyed before the callback, so it is already gone when the caller
            // reacts.
            Destroy();
            _onClose.InvokeEvent();
        }
        
        public void OnGoToTapped()
        {
            // The order is destroy, navigate, then close, so the close callback still runs after
            // navigation starts.
            Destroy();
            _onGoTo.InvokeEvent();
            _onClose.InvokeEvent();
        }
    }
}
