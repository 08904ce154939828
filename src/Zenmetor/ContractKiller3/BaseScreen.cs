/*
 * Abstract base for menu screens. Subclasses supply a top panel title id and a bottom board
 * category. OnOpened and OnClosed toggle the optional tutorial HUD; OnOpened also raises a static
 * opened event, and OnClosed leaves a close breadcrumb. By default screens are uncached and have a
 * bottom board, and back button visibility is derived from these settings.
 */
using System;

namespace Zenmetor.ContractKiller3 {
	public abstract class BaseScreen : UIElement {
        /// <summary>
        /// Static, so every subscriber hears about every screen of any type that OnOpened runs for.
        /// </summary>
        public static event Action<BaseScreen> OnScreenOpened = null;

        public TutorialHUD TutorialHUD;

		public abstract string TopPanelTitle {
			get;	
		}

		public abstract BottomBoard.Category BottomBoardCategory {
			get;	
		}
		
		public override bool IsCached() {
			return false;
		}

	    public virtual void OnOpened() {
            Env.playhaven.NextPlayhavenOnGUI();

            if (TutorialHUD != null) {
				TutorialHUD.Activate();
			}

            if (OnScreenOpened != null) {
                OnScreenOpened(this);
            }
        }
		
		public virtual void OnClosed() {
            Env.crittercism.LeaveBreadcrumb(string.Format("close_screen:{0}", GetType().Name));

            if (TutorialHUD != null) {
                TutorialHUD.Deactivate();
            }
        }
		
		public virtual string GetScreenName() {
			// Example: "Zenmetor.ContractKiller3.UpgradesScreen" becomes "Upgrades"; every
			// occurrence of "Screen" in the name is removed, not only the suffix.
			return GetType().ToString().Replace("Zenmetor.ContractKiller3.", string.Empty).Replace("Screen", string.Empty);
		}


		public virtual System.Action Play {
			get {
				return null;
			}
		}

		public virtual bool HasBottomBoard {
			get {
				return true;
			}
		}
		
		public virtual bool HasBackButton {
			get {
				// Example: a screen with a bottom board in category Base gets no back button,
				// while one whose category is None gets one.
				return !HasBottomBoard || BottomBoardCategory == BottomBoard.Category.None;
			}
		}
	}
}
