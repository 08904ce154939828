/*
 * Builds and animates a panel of purchase buttons for one store item and forwards presses, with
 * the price shown, to the ButtonBuy.IReceiver given to Init. UpdateItem destroys the previous
 * buttons and creates one per currency whose price is positive. When a watchdog item exists for
 * the given id, the sc, tc and fc buttons are left out and the hc price comes from the watchdog's
 * remaining time, with a countdown label. Update counts that time down, rebuilds the buttons
 * whenever the converted hc price changes and hides the panel when the time runs out. Awake
 * records the resting position that Show, Hide and HideInstant move around.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using NGUIControlsLibrary;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using EasingType = Zenmetor.UIAnimation.Interpolators.EasingType;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class PanelBuyButtons : MonoBehaviour
	{
		public Transform ButtonOffsetTop;
		public Transform ButtonOffsetBot;
		public UITimerLabel TimerLabel;
		/// <summary>
		/// Added to OriginalPosition and ShiftPos to give the hidden position, e.g. rest (0,100,0)
		/// becomes (0,-200,0).
		/// </summary>
		public Vector3 OffscreenOffset = new Vector3(0f, -300f, 0f);

		/// <summary>
		/// Shifts both the shown target and the off-screen position.
		/// </summary>
		[HideInInspector]
		public Vector3 ShiftPos = Vector3.zero;

		public Vector3 OriginalPosition { get; private set; }

		private List< StoreBuyButton > _buttons = new List<StoreBuyButton>();

		/// <summary>
		/// Cached so each press handler reports the same amount its button shows.
		/// </summary>
		private long _priceSC;
		private long _priceHC;
		private long _priceTC;
		private long _priceFC;

		private ButtonBuy.IReceiver _receiver;

		private Vector3 _offScreenPos { get { return OriginalPosition + OffscreenOffset + ShiftPos; } }

		private UIAnimationAlphaPanel _animationAlpha;
		private UIAnimationMoveAbsolute _animationMove;

		private StoreItemRef _itemRef;
		private string _wdItemId;

		/// <summary>
		/// Remaining watchdog seconds as a float; _lastCheck holds the whole second at which the hc
		/// price was last compared.
		/// </summary>
		private float _timerToEnd;
		private int _lastCheck;

		public void Init( ButtonBuy.IReceiver receiver )
		{
			_receiver = receiver;

			CustomAndroidUtils.Instance.PanelBuyButtonFix();
		}

		public void UpdateItem( StoreItemRef itemRef, string wdItemId )
		{
			_itemRef = itemRef;
			_wdItemId = wdItemId;

			// Hidden by default; only the watchdog branch shows it again.
			TimerLabel.gameObject.SetActive( false );

			// Old buttons are removed first so repeated calls, including those from Update, do not
			// stack buttons.
			foreach (var btn in _buttons )
			{
				Destroy( btn.gameObject );
			}
			_buttons.Clear();

			// A null item leaves the panel with no buttons; the cached prices keep their previous
			// values.
			if ( itemRef != null )
			{
				_priceSC = Env.play.rules.GetPrice( itemRef, CountableItemType.sc );
				_priceHC = Env.play.rules.GetPrice( itemRef, CountableItemType.hc );
				_priceTC = Env.play.rules.GetPrice( itemRef, CountableItemType.tc );
				_priceFC = Env.play.rules.GetPrice( itemRef, CountableItemType.fc );

				bool useSC = _priceSC > 0;
				bool useHC = _priceHC > 0;
				bool useTC = _priceTC > 0;
				bool useFC = _priceFC > 0;

				WatchdogItem watchItem = Env.watchdog.GetItem( wdItemId );
				if( useSC && watchItem == null )
					_buttons.Add( StoreBuyButton.CreateButton( ButtonOffsetTop, CountableItemType.sc, _priceSC, 0, 0, OnSCButtonPressed ) );
				// The first button created goes to the top slot and any later one to the bottom
				// slot.
				if( useTC && watchItem == null )
					_buttons.Add( StoreBuyButton.CreateButton( ( _buttons.Count > 0 ) ? ButtonOffsetBot : ButtonOffsetTop, CountableItemType.tc, _priceTC, 0, 0, OnTCButtonPressed ) );
				if( useFC && watchItem == null )
					_buttons.Add( StoreBuyButton.CreateButton( ( _buttons.Count > 0 ) ? ButtonOffsetBot : ButtonOffsetTop, CountableItemType.fc, _priceFC, 0, 0, OnFCButtonPressed ) );

				_timerToEnd = 0;
				_lastCheck = 0;
				// The hc button is considered when hc has a positive price or a watchdog item is
				// running.
				if ( useHC || ( watchItem != null ) )
				{
					Transform currentOffset;
					if ( ( _buttons.Count > 0 ) || ( watchItem != null ) )
						currentOffset = ButtonOffsetBot;
					else
						currentOffset = ButtonOffsetTop;

					// watchdog.
					if ( watchItem != null )
					{
						TimerLabel.gameObject.SetActive( true );

						// E.g. 5400 seconds left gives Hours true, since it exceeds 3600;
						// _lastCheck becomes 5400.
						_timerToEnd = Env.watchdog.GetSecondsToEndWatchdog( watchItem.Id );
						_lastCheck = (int)_timerToEnd;
						TimerLabel.Hours = (_timerToEnd > 3600);

						// The item's own hc price is replaced by the converted price of the
						// remaining time.
						_priceHC = Env.play.rules.GetConvertedTimeToHCPrice( (int)_timerToEnd );
						TimerLabel.UpdateTimer( (int)_timerToEnd );
					}

					// A converted price of zero creates no hc button.
					if (_priceHC > 0)
					{
						StoreBuyButton btn = StoreBuyButton.CreateButton( currentOffset, CountableItemType.hc, _priceHC, 0, 0, OnHCButtonPressed );
						// The info label shows only when the item has a timer; its text depends on
						// whether hc is the only button.
						btn.InfoLabel.gameObject.SetActive(_itemRef.Get_timer() > 0);
						btn.InfoLabel.nonLocalizedText = Strings.GetString( (_buttons.Count == 0) ? "LID_INSTANT_UPGRADE_2" : "LID_INSTANT_UPGRADE_1" );
						_buttons.Add( btn );
					}
				}

				// set sound.
				foreach( StoreBuyButton button in _buttons )
				{
					UIButtonSound sound = button.GetComponent< UIButtonSound >();
					if ( sound != null )
					{
						sound.type = UIButtonSound.ButtonSound.Upgrade;
					}
				}
			}
		}

		public void Show()
		{
			gameObject.SetActive( true );
			if ( _animationMove != null )
			{
				// The move animation is optional; the panel glides to its resting position over
				// 0.33 s while the alpha fades in over 0.2 s.
				_animationMove.Setup( transform.localPosition, OriginalPosition + ShiftPos, 0.0f, 0.33f, EasingType.CircularOut ).ForcePlay( null );
			}
			_animationAlpha.Setup( _animationAlpha.panel.alpha, 1.0f, 0.0f, 0.2f, EasingType.Linear ).ForcePlay( null );
		}

		public void Hide()
		{
			if ( _animationMove != null )
			{
				// The panel is deactivated only when the move finishes; without a move component
				// it stays active and just fades to transparent.
				_animationMove.Setup( transform.localPosition, _offScreenPos, 0.0f, 0.5f, EasingType.CircularOut ).ForcePlay(
					() => gameObject.SetActive( false )
				);
			}
			_animationAlpha.Setup( _animationAlpha.panel.alpha, 0.0f, 0.0f, 0.2f, EasingType.Linear ).ForcePlay( null );
		}

		public void HideInstant()
		{
			transform.localPosition = _offScreenPos;
			gameObject.SetActive( false );
		}
		
		#region Button events

		private void OnSCButtonPressed()
		{
			_receiver.OnBuyButtonPressed( CountableItemType.sc, _priceSC );
		}

		private void OnHCButtonPressed()
		{
			_receiver.OnBuyButtonPressed( CountableItemType.hc, _priceHC );
		}

		private void OnTCButtonPressed()
		{
			_receiver.OnBuyButtonPressed( CountableItemType.tc, _priceTC );
		}

		private void OnFCButtonPressed()
		{
			_receiver.OnBuyButtonPressed( CountableItemType.fc, _priceFC );
		}

		#endregion

		private void Awake()
		{
			// Must run before HideInstant, otherwise the off-screen position would be recorded as
			// the resting one.
			OriginalPosition = transform.localPosition;
			// Added rather than looked up, so Show and Hide can always use the alpha animation.
			_animationAlpha = gameObject.AddComponent< UIAnimationAlphaPanel >();
			_animationMove = gameObject.GetComponent<UIAnimationMoveAbsolute>();
			if ( _animationMove != null )
			{
				HideInstant();
			}
		}

		private void Update()
		{
			// Runs only while a watchdog countdown is active.
			if( ( _timerToEnd > 0 ) && ( _itemRef != null ) )
			{
				// because of instant upgrade.
				_timerToEnd -= Env.realTime.Delta;
				TimerLabel.UpdateTimer( (int)_timerToEnd );

				// Compared once per whole second; e.g. going from 120 to 119.9 truncates to 119,
				// and if the hc price for 119 seconds differs, UpdateItem rebuilds and re-reads
				// the watchdog time.
				if( ( _lastCheck != (int)_timerToEnd ) &&
					( _priceHC != Env.play.rules.GetConvertedTimeToHCPrice( (int)_timerToEnd ) ) )
				{
					_lastCheck = (int)_timerToEnd;
					UpdateItem( _itemRef, _wdItemId );
				}

				// Hides the panel once the countdown reaches zero.
				if( _timerToEnd <= 0 )
					Hide();
			}
		}
	}
}
