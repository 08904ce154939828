using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The menu's bottom bar: one button per main screen and the fight button. The screen shown
	/// selects its category's button (Category.None selects none) and hands over its play action; a
	/// screen without a bottom board hides the bar.
	/// </summary>
	public class BottomBoard : MonoBehaviour
	{
		public enum Category
		{
			None,
			Home,
			Store,
			Craft,
			Base,
			Social,
			PVP,
			Campaign
		}

		[Serializable]
		public class CategoryButton
		{
			public Category Category;
			public LockableButton Button;
			/// <summary>
			/// Shown while the button's category is selected.
			/// </summary>
			public GameObject Selection;
		}

		public CategoryButton[] Buttons;
		public LockableButton PlayButton;

		private Action _play;
		private Category _selected = Category.None;
		private bool _playLocked;

		public Category Selected
		{
			get { return _selected; }
		}

		/// <summary>
		/// Shows or hides the bar and sets the fight button's action; the button shows only with one.
		/// </summary>
		public void Reinit(bool visible, Action play)
		{
			gameObject.SetActive(visible);
			_play = play;
			_playLocked = false;

			if (PlayButton != null)
			{
				PlayButton.gameObject.SetActive(play != null);
			}
			UpdateLocks();
		}

		public void Select(Category category)
		{
			_selected = category;
			if (Buttons == null)
			{
				return;
			}

			foreach (CategoryButton button in Buttons)
			{
				if (button != null && button.Selection != null)
				{
					button.Selection.SetActive(category != Category.None && button.Category == category);
				}
			}
		}

		public void SetPlayButtonLock(bool locked)
		{
			_playLocked = locked;
			if (PlayButton != null)
			{
				PlayButton.SetLocked(locked);
			}
		}

		/// <summary>
		/// Locks the buttons of the screens that the tutorial keeps closed.
		/// </summary>
		public void UpdateLocks()
		{
			if (Buttons != null)
			{
				foreach (CategoryButton button in Buttons)
				{
					if (button != null && button.Button != null)
					{
						button.Button.SetLocked(IsLocked(button.Category));
					}
				}
			}
			SetPlayButtonLock(_playLocked);
		}

		private static bool IsLocked(Category category)
		{
			switch (category)
			{
				case Category.Store:
				case Category.Craft:
					return TutorialProps.StoreLocked;
				case Category.Social:
					return TutorialProps.SocialLocked;
				case Category.PVP:
					return TutorialProps.PvPLocked;
				default:
					return false;
			}
		}

		#region Buttons

		public void OnHomeTapped()
		{
			SwitchTo<LandingScreen>(Category.Home);
		}

		public void OnStoreTapped()
		{
			SwitchTo<StoreCategoriesScreen>(Category.Store);
		}

		public void OnCraftTapped()
		{
			SwitchTo<CraftCategoriesScreen>(Category.Craft);
		}

		public void OnBaseTapped()
		{
			SwitchTo<BaseCategoriesScreen>(Category.Base);
		}

		public void OnSocialTapped()
		{
			SwitchTo<SocialScreen>(Category.Social);
		}

		public void OnPVPTapped()
		{
			SwitchTo<PVPLandingScreen>(Category.PVP);
		}

		public void OnCampaignTapped()
		{
			SwitchTo<PVECampaignScreen>(Category.Campaign);
		}

		public void OnPlayTapped()
		{
			if (!_playLocked)
			{
				_play.InvokeEvent();
			}
		}

		private void SwitchTo<T>(Category category) where T : BaseScreen
		{
			// The selected category is already on screen.
			if (category == _selected || !ScreensManager.Exists())
			{
				return;
			}
			ScreensManager.Instance.SwitchTo<T>(null, true);
		}

		#endregion
	}
}
