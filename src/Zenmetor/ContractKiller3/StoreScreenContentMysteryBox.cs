/*
 * Runs the store screen for mystery boxes: a row of prize plates that scrolls sideways, spins when
 * a box is bought, and stops on the prize or prizes granted. Activation builds the row from the
 * box's prize list, sets up the paid, alternative or free-spin buttons, and eases the first plate
 * to the focus point. A completed purchase reaches OnItemGiven, which runs SpinCoroutine: it
 * speeds up, waits for Stop or the auto-stop countdown, then uses FocusOn and hands off to
 * OneReward or MultipleReward, which wait for Claim. Reward actions wait in
 * _pendingGiveRewardActions until the spin ends or the screen deactivates. Each frame, LateUpdate
 * scales and fades every plate by its distance from _focusPlatePosition.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.SoundManager;
using Zenmetor.UIAnimation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Handles only MysteryBoxRef items, as IsForStoreItem shows; _sItem must be set before Init
	/// runs, because Init builds everything from it.
	/// </summary>
	public class StoreScreenContentMysteryBox : StoreScreenContent
	{
		/// <summary>
		/// Switched by ToggleDragEnabled; it stays off while a spin or a focus moves the row, so
		/// the player can't drag the row at those times.
		/// </summary>
		public GameObject DragCollider;

		/// <summary>
		/// Active only while the multi-reward grid waits for Claim.
		/// </summary>
		public GameObject RewardDragCollider;

		public UIScrollView ScrollView;

		public UIScrollView RewardScrollView;

		public UIWrapContent Grid;

		public Animation animBundle;

		/// <summary>
		/// MultipleReward fills these slots by reward index, one plate per reward, so there must be
		/// at least as many slots as rewards shown.
		/// </summary>
		public GameObject[] animMysteryItems;

		public LabelLocalization ItemName;

		public LabelLocalization ItemDescription;

		public GameObject CongratulationLabel;

		public GameObject ClaimButton;

		public GameObject StopButton;

		public StoreBuyButton BuyButtonNormal;

		public StoreBuyButton BuyButtonAlternative;

		public StoreBuyButton BuyButtonFree;

		public LabelLocalization BuyButtonFreeLabel;

		public GameObject WatchMoreVideos;

		public LabelLocalization BuyButtonAlternativeLabel;

		private LabelLocalization _prizeLabel;

		private GameObject _congratulationLabel;

		/// <summary>
		/// Scale range used in LateUpdate: ScaleFrom far from the focus point and ScaleTo at it,
		/// before the appear scale is multiplied in.
		/// </summary>
		public float ScaleFrom = 0.8f;

		public float ScaleTo = 1.2f;

		public float AlphaFrom = 0f;

		public float AlphaTo = 1f;

		/// <summary>
		/// Multiplies the distance falloff in LateUpdate; 4 is used in its place while only the
		/// centered plate should show.
		/// </summary>
		public float WidthFactor = 1f;

		/// <summary>
		/// Label falloff: with 5, a label is fully transparent once its plate is 0.1 of the
		/// viewport width from the focus point.
		/// </summary>
		public float LabelAlphaFactor = 5f;

		private MysteryBoxRef _sItem;

		/// <summary>
		/// Another box with the same item and the same prize ids in the same order; the alternative
		/// buy button is offered only when one is found.
		/// </summary>
		private MysteryBoxRef _alternativeItem;

		/// <summary>
		/// LateUpdate moves it toward 1 at 2 units per second, and it scales the alpha of every
		/// plate label.
		/// </summary>
		private float _itemLabelsAlpha;

		private bool _onlyCenteredItemVisible;

		private List<MysteryBoxContentItemPlate> _plates = new List<MysteryBoxContentItemPlate>();

		public Interpolators.EasingType ScaleEasing = Interpolators.EasingType.BackIn;

		/// <summary>
		/// Reward callbacks queued by SpinCoroutine; they run and are cleared when the spin ends or
		/// the screen deactivates, whichever comes first.
		/// </summary>
		private List<System.Action> _pendingGiveRewardActions = new List<System.Action>();

		/// <summary>
		/// Spin speed in scroll units per second; with ACCELERATION the row reaches it in 0.37
		/// seconds.
		/// </summary>
		private const float MAX_SPEED = 3700f;

		private const float ACCELERATION = 10000f;

		private const float DEACCELERATION = 3000f;

		private const float DELAY_AFTER_MAX_SPEED = 0.1f;

		private const float DELAY_AFTER_STOP = 0.1f;

		/// <summary>
		/// Seconds at full speed after which the spin stops itself if Stop was not pressed.
		/// </summary>
		private const float AUTO_STOP_COUNTDOWN = 120f;

		private const float MAX_SPEED_AFTER_STOP = 3700f;

		/// <summary>
		/// Damping passed to FocusOn by the reward coroutines; FocusOn uses it only when smooth and
		/// forceStop are both false.
		/// </summary>
		private const float FOCUS_DAMPING = 3f;

		/// <summary>
		/// Seconds allowed, once the target plate is found, before FocusOn stops approaching and
		/// treats the plate as focused.
		/// </summary>
		private const float FOCUS_MAX_TIME = 3.5f;

		private bool _stopped;

		private bool _claimed;

		private Camera _camera;

		/// <summary>
		/// Viewport x (0 is the left edge, 1 the right) that plates are focused on and scaled
		/// around; 0.5 is the screen center.
		/// </summary>
		private float _focusPlatePosition = 0.5f;

		/// <summary>
		/// Seconds since Init last reset it; LateUpdate uses it for the plate pop-in.
		/// </summary>
		private float _appearAnimationTime = 0f;

		public override bool IsForStoreItem(StoreItemRef storeItem)
		{
			return storeItem is MysteryBoxRef;
		}

		/// <summary>
		/// Bound to Claim; OneReward and MultipleReward poll _claimed every frame to go on.
		/// </summary>
		public void OnClaim()
		{
			_claimed = true;
			ToggleClaimButton(false);
		}

		/// <summary>
		/// Called by the Stop button and by the auto-stop countdown; once _stopped is set,
		/// SpinCoroutine starts its final delay.
		/// </summary>
		public void OnStop()
		{
			_stopped = true;
			ToggleStopButton(false);
		}

		public void OnWatchVideoClick()
		{
			// Opens the free-items dialog only when Env.freeItems reports it available; otherwise
			// shows a no-video notice.
			if (Env.freeItems.IsAvailable)
			{
				FreeItemsDialog.Create();
			}
			else
			{
				StandardDialog.CreateOK(Strings.GetString("LID_NO_VIDEO_AVAILABLE_TITLE"), Strings.GetString("LID_NO_VIDEO_AVAILABLE_MESSAGE"), null);
			}
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			CustomAndroidUtils.isMysteryBoxActive = true;
			_camera = UICamera.list[0].cachedCamera;
			_sItem = (base.StoreItem as MysteryBoxRef);
			// Looks for a different box with the same item id whose prize ids match _sItem's in
			// the same order; the field stays null if there is none.
			_alternativeItem = Env.play.reference.GetAll<MysteryBoxRef>().Find((MysteryBoxRef m) => m.item.id == _sItem.item.id && m != _sItem && (from i in m.items select i.storeItemId).SequenceEqual((from i in _sItem.items select i.storeItemId)));
			Init();
			// Deferred query, evaluated by Count below; if no prize can currently be added to the
			// store, the screen deactivates itself.
			IEnumerable<MysteryBoxRef.MysteryBoxItem> availableItems = from i in _sItem.items
				where Env.store.CanBeAdded(Env.play.reference.Get<StoreItemRef>(i.storeItemId).item.id, string.Empty)
				select i;
			if (availableItems.Count() == 0)
			{
				Deactivate();
			}
			if (AAds_Wrapper.Instance != null && !AAds_Wrapper.Instance.IsVideoAdPreloaded("ad_colony_offer_free_items_zone_id_" + Env.ids.envName.ToString().ToLower()))
			{
				AAds_Wrapper.Instance.PreloadVideoAd("ad_colony_offer_free_items_zone_id");
			}
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			CustomAndroidUtils.isMysteryBoxActive = false;
			// Runs any reward callbacks still queued, so rewards from a spin cut short by leaving
			// the screen are still applied.
			_pendingGiveRewardActions.ForEach(delegate(System.Action a)
			{
				a();
			});
			_pendingGiveRewardActions.Clear();
			RemoveAllItems();
			ScreensManager.Instance.ChatView.SetDisabled(false);
			ToggleScreenSwitchEnabled(true);
		}

		protected void OnBuy(MysteryBoxRef mysteryBox, CountableItemType currency, long price)
		{
			// Only TryToBuy's success callback locks screen switching, hides the buttons and opens
			// the box; the rewards then come back through OnItemGiven.
			Env.play.TryToBuy(mysteryBox, currency, price, true, delegate(StoreItemRef i, CountableItemType c, long p, bool b)
			{
				ToggleScreenSwitchEnabled(false);
				HideBuyButtons();
				Env.play.BuyAndOpenMysteryBox(i, c, p, b, OnItemGiven);
			});
		}

		protected void OnBuyFree(MysteryBoxRef mysteryBox, CountableItemType currency, long price)
		{
			// Opens the box once for each free-items entry whose reward the player holds and whose
			// free-spin ref lists this box id; SetupBuyButtons passes distinct_by_id with a price
			// of 1.
			List<CVAFreeItemsRef>.Enumerator enumerator = Env.play.reference.GetAll<CVAFreeItemsRef>().GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					CVAFreeItemsRef current = enumerator.Current;
					if (Env.play.rules.gameState.Inventory.GetCountableItemCount(current.rewardItemId) > 0)
					{
						List<string> mystery_box_id = Env.play.reference.Get<MysteryBoxFreeSpinRef>(current.rewardItemId).mystery_box_id;
						if (mystery_box_id.Contains(mysteryBox.id))
						{
							ToggleScreenSwitchEnabled(false);
							HideBuyButtons();
							Env.play.BuyAndOpenMysteryBox(mysteryBox, currency, price, false, OnItemGiven);
						}
					}
				}
			}
			finally
			{
				((IDisposable)enumerator).Dispose();
			}
		}

		private void PlayExplosiveSound()
		{
			// The ending sound depends on the SKU name; for the other SKU, a random optional asset
			// with the ending tag plays, and only if one is available.
			if (Env.props.SKU.name == "SKU_MI5")
			{
				ISoundEffect effect = Zenmetor.SoundManager.SoundManager.Instance.GetEffect("mi5_mystery_box_ending");
				if (effect != null)
				{
					effect.Play();
				}
			}
			else if (Env.props.SKU.name == "SKU_CK3" && Env.play.HasAvailableOptionalAssetsByTag("mystery_box_ending"))
			{
				using (ISoundEffect soundEffect = Zenmetor.SoundManager.SoundManager.Instance.GetEffect(Env.play.GetAvailableOptionalAssetsByTag("mystery_box_ending").GetRandom<OptionalAssetRef>().path))
				{
					soundEffect.Play();
				}
			}
		}

		/// <summary>
		/// Shows one prize: a smooth FocusOn that slows down from the spin speed, then the
		/// congratulation view with plate rotation off, a 1.5 second pause and a wait for Claim.
		/// </summary>
		private IEnumerator OneReward(KeyValuePair<string, System.Action> rewardAndAction, float speed)
		{
			ToggleOnlyCenteredItemVIsible(false);
			string storeItemId = rewardAndAction.Key;
			_focusPlatePosition = 0.5f;
			yield return StartCoroutine(FocusOn(storeItemId, speed, true, FOCUS_DAMPING, false));
			ItemName.gameObject.SetActive(false);
			ItemDescription.gameObject.SetActive(false);
			ToggleCongratulationBundle(true);
			ToggleOnlyCenteredItemVIsible(true);
			PlayExplosiveSound();
			List<MysteryBoxContentItemPlate>.Enumerator enumerator = _plates.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					MysteryBoxContentItemPlate plate = enumerator.Current;
					// Ends the plate rotation that SpinCoroutine turned on.
					plate.SetRotationState(false);
				}
			}
			finally
			{
				((IDisposable)enumerator).Dispose();
			}
			WaitForEndOfFrame nextFrame = new WaitForEndOfFrame();
			// The pause is measured with RealTime.time, unlike the Time.deltaTime steps used
			// elsewhere.
			float t = RealTime.time;
			while (RealTime.time - t < 1.5f)
			{
				yield return nextFrame;
			}
			// Reset before the button appears, so an earlier Claim cannot skip this wait.
			_claimed = false;
			ToggleClaimButton(true);
			while (!_claimed)
			{
				yield return nextFrame;
			}
			yield return null;
		}

		/// <summary>
		/// Shows several prizes: stops on the first reward's plate, plays the bundle animation with
		/// a new plate for each reward in the animMysteryItems slots, then moves those plates into
		/// a grid that slides into view, and waits for Claim.
		/// </summary>
		private IEnumerator MultipleReward(List<KeyValuePair<string, System.Action>> rewards, float speed)
		{
			YieldInstruction waitOfEnd = new WaitForEndOfFrame();
			string storeItemId = rewards[0].Key;
			// forceStop keeps the full speed and snaps back once the plate passes the focus point,
			// instead of slowing down gradually.
			yield return StartCoroutine(FocusOn(storeItemId, speed, false, FOCUS_DAMPING, true));
			ToggleOnlyCenteredItemVIsible(true);
			((Component)animBundle).gameObject.SetActive(true);
			ToggleCongratulationBundle(true);
			((Component)ItemName).gameObject.SetActive(false);
			((Component)ItemDescription).gameObject.SetActive(false);
			PlayExplosiveSound();
			int index = 0;
			List<KeyValuePair<string, System.Action>>.Enumerator enumerator = rewards.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<string, System.Action> reward = enumerator.Current;
					storeItemId = reward.Key;
					StoreItemRef storeItem = Env.play.reference.Get<StoreItemRef>(storeItemId);
					MysteryBoxContentItemPlate plate = MysteryBoxContentItemPlate.Create();
					Utils.PlaceUnderAndApplyLayer(plate.gameObject, this.animMysteryItems[index].transform);
					index++;
					plate.Init(storeItem, false);
					plate.Widget.alpha = 1f;
					// Turning the object off and on again runs its disable and enable handlers
					// after Init and the alpha change.
					plate.gameObject.SetActive(false);
					plate.gameObject.SetActive(true);
				}
			}
			finally
			{
				((IDisposable)enumerator).Dispose();
			}
			ScrollView.gameObject.SetActive(false);
			ToggleDragEnabled(false);
			Animation anim = ((Component)animBundle).GetComponent<Animation>();
			while (anim.isPlaying)
			{
				yield return waitOfEnd;
			}
			((Component)RewardScrollView).gameObject.SetActive(true);
			UIGrid grid = ((Component)((Component)RewardScrollView).transform.FindChild("UIGrid")).GetComponent<UIGrid>();
			// Moves the plates into the grid in reverse slot order, each scaled to 1.12.
			for (int i = this.animMysteryItems.Length - 1; i >= 0; i--)
			{
				if (this.animMysteryItems[i].transform.childCount > 0)
				{
					GameObject rewardPlate = ((Component)this.animMysteryItems[i].transform.GetChild(0)).gameObject;
					Utils.PlaceUnderAndApplyLayer(rewardPlate, ((Component)grid).transform);
					rewardPlate.transform.localScale = new Vector3(1.12f, 1.12f, 1.12f);
				}
			}
			// The end-of-frame waits let the plates settle under their new parent before
			// Reposition lays them out and ResetPosition resets the view.
			yield return waitOfEnd;
			grid.Reposition();
			RewardScrollView.ResetPosition();
			yield return waitOfEnd;
			// Jumps the grid 3748 units left, then slides it right at the spin speed until its
			// local x reaches -660.
			RewardScrollView.MoveRelative(new Vector3(-3748f, 0f, 0f));
			yield return waitOfEnd;
			while (((Component)RewardScrollView).transform.localPosition.x < -660f)
			{
				RewardScrollView.MoveRelative(new Vector3(UnityEngine.Time.deltaTime * speed, 0f, 0f));
				yield return waitOfEnd;
			}
			yield return waitOfEnd;
			RewardDragCollider.SetActive(true);
			_claimed = false;
			ToggleClaimButton(true);
			while (!_claimed)
			{
				yield return waitOfEnd;
			}
			// After Claim, the full congratulation view is hidden, the grid plates are destroyed,
			// and the short version (container only) shows for 0.5 seconds before the main row
			// returns.
			ToggleCongratulationBundle(false, false);
			BetterList<Transform> bufferList = grid.GetChildList();
			foreach (Transform removedPlate in bufferList)
			{
				Destroy(((Component)removedPlate).gameObject);
			}
			bufferList.Clear();
			bufferList = null;
			ToggleCongratulationBundle(true, true);
			float delay = 0.5f;
			while (delay > 0f)
			{
				delay -= UnityEngine.Time.deltaTime;
				yield return waitOfEnd;
			}
			RewardDragCollider.SetActive(false);
			ScrollView.gameObject.SetActive(true);
			yield return null;
		}

		/// <summary>
		/// Runs a whole spin for the rewards from BuyAndOpenMysteryBox; each pair holds a store
		/// item id and the action that grants it.
		/// </summary>
		private IEnumerator SpinCoroutine(List<KeyValuePair<string, System.Action>> rewardsAndActions)
		{
			ScreensManager.Instance.ChatView.SetDisabled(true);
			// The actions are queued before the first yield, so OnDeactivate can still run them if
			// the screen is left mid-spin.
			_pendingGiveRewardActions.AddRange(from r in rewardsAndActions
				select r.Value);
			List<MysteryBoxContentItemPlate>.Enumerator enumerator = _plates.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					MysteryBoxContentItemPlate plate = enumerator.Current;
					plate.SetRotationState(true);
				}
			}
			finally
			{
				((IDisposable)enumerator).Dispose();
			}
			ToggleDragEnabled(false);
			ToggleBlocker(true);
			WaitForEndOfFrame nextFrame = new WaitForEndOfFrame();
			HideBuyButtons();
			// Speeds up by ACCELERATION per second to MAX_SPEED, then keeps going for
			// DELAY_AFTER_MAX_SPEED seconds. Example: at 60 fps, speed grows by about 167 per
			// frame, passes 3700 after 23 frames and is clamped on the next frame.
			float speed = 0f;
			float delayAfterMaxSpeed = DELAY_AFTER_MAX_SPEED;
			while (delayAfterMaxSpeed > 0f)
			{
				ScrollView.MoveRelative(new Vector3(UnityEngine.Time.deltaTime * speed, 0f, 0f));
				if (speed < MAX_SPEED)
				{
					speed += UnityEngine.Time.deltaTime * ACCELERATION;
				}
				else
				{
					speed = MAX_SPEED;
					delayAfterMaxSpeed -= UnityEngine.Time.deltaTime;
				}
				yield return nextFrame;
			}
			// Stop is offered only once the row runs at full speed.
			_stopped = false;
			ToggleStopButton(true);
			float delayAfterStop = DELAY_AFTER_STOP;
			// While the player has not stopped the spin, this counts down from 120 seconds; at
			// zero it calls OnStop as if the button were pressed. After stopping, the row runs
			// DELAY_AFTER_STOP more seconds at the same speed.
			float autoStopCountdown = AUTO_STOP_COUNTDOWN;
			while (delayAfterStop > 0f)
			{
				autoStopCountdown -= UnityEngine.Time.deltaTime;
				if (!_stopped && autoStopCountdown < 0f)
				{
					OnStop();
				}
				ScrollView.MoveRelative(new Vector3(UnityEngine.Time.deltaTime * speed, 0f, 0f));
				if (_stopped)
				{
					delayAfterStop -= UnityEngine.Time.deltaTime;
				}
				yield return nextFrame;
			}
			// Runs only while speed is above MAX_SPEED_AFTER_STOP; with the current constants,
			// speed equals it here, so the loop is skipped.
			while (speed > MAX_SPEED_AFTER_STOP)
			{
				ScrollView.MoveRelative(new Vector3(UnityEngine.Time.deltaTime * speed, 0f, 0f));
				speed -= UnityEngine.Time.deltaTime * DEACCELERATION;
				yield return nextFrame;
			}
			// Only rewards that can still be added are shown, and weapon-part and body-skin-part
			// craft parts are also collected for dialogs. A reward that has no ref or can't be
			// added is still granted by its queued action, but it is not shown.
			List<StoreItemRef> craftPartRewards = new List<StoreItemRef>();
			List<StoreItemRef> skinPartRewards = new List<StoreItemRef>();
			List<KeyValuePair<string, System.Action>> canAddedList = new List<KeyValuePair<string, System.Action>>();
			List<KeyValuePair<string, System.Action>>.Enumerator enumerator2 = rewardsAndActions.GetEnumerator();
			try
			{
				while (enumerator2.MoveNext())
				{
					KeyValuePair<string, System.Action> rewardAndAction = enumerator2.Current;
					string storeItemId = rewardAndAction.Key;
					StoreItemRef storeItem = Env.play.reference.Get<StoreItemRef>(storeItemId);
					if (storeItem != null && Env.store.CanBeAdded(storeItem.item.id, string.Empty))
					{
						canAddedList.Add(rewardAndAction);
						if (storeItem.item is CraftPartRef && (storeItem.item as CraftPartRef).IsWeaponPart())
						{
							craftPartRewards.Add(storeItem);
						}
						if (storeItem.item is CraftPartRef && (storeItem.item as CraftPartRef).IsBodySkinPart())
						{
							skinPartRewards.Add(storeItem);
						}
					}
				}
			}
			finally
			{
				((IDisposable)enumerator2).Dispose();
			}
			// If no reward can be shown, the spin ends without focusing on any plate.
			if (canAddedList.Count > 0)
			{
				if (canAddedList.Count == 1)
				{
					_prizeLabel.nonLocalizedText = Strings.GetString("LID_MYSTERYBOX_ONE_PRIZE");
					yield return StartCoroutine(OneReward(canAddedList[0], speed));
				}
				else
				{
					_prizeLabel.nonLocalizedText = Strings.GetString("LID_MYSTERYBOX_MULTI_PRIZE");
					yield return StartCoroutine(MultipleReward(canAddedList, speed));
				}
			}
			// Sums amounts per item id, so repeats of one part become one dialog. Example: amounts
			// 2 and 3 for the same id give one dialog with 5.
			Dictionary<string, int> rewards = new Dictionary<string, int>();
			for (int j = 0; j < craftPartRewards.Count; j++)
			{
				string itemId = craftPartRewards[j].item.id;
				if (rewards.ContainsKey(itemId))
				{
					rewards[itemId] += craftPartRewards[j].amount;
				}
				else
				{
					rewards[itemId] = craftPartRewards[j].amount;
				}
			}
			Dictionary<string, int> skinRewards = new Dictionary<string, int>();
			for (int i = 0; i < skinPartRewards.Count; i++)
			{
				string itemId = skinPartRewards[i].item.id;
				if (skinRewards.ContainsKey(itemId))
				{
					skinRewards[itemId] += skinPartRewards[i].amount;
				}
				else
				{
					skinRewards[itemId] = skinPartRewards[i].amount;
				}
			}
			// Init rebuilds the row and calls StopAllCoroutines, which also ends this coroutine at
			// its next yield; the code up to the final yield still runs, so the actions and
			// dialogs below must stay before any yield.
			Init();
			ToggleDragEnabled(true);
			ToggleScreenSwitchEnabled(true);
			// Reward actions run after the row is rebuilt, and the queue is emptied so
			// OnDeactivate does not run them a second time.
			_pendingGiveRewardActions.ForEach(delegate(System.Action a)
			{
				a();
			});
			_pendingGiveRewardActions.Clear();
			// Both loops share index, so only the very first dialog (a skin part, if there is one)
			// gets true as its third argument.
			int index = 0;
			Dictionary<string, int>.Enumerator enumerator3 = skinRewards.GetEnumerator();
			try
			{
				while (enumerator3.MoveNext())
				{
					KeyValuePair<string, int> current = enumerator3.Current;
					StoreItemRef skinStoreItem = skinPartRewards.Find((StoreItemRef i) => i.item.id == current.Key);
					CraftPartRewardDialog.CreateSkinPart(skinStoreItem, current.Value, index == 0, null);
					index++;
				}
			}
			finally
			{
				((IDisposable)enumerator3).Dispose();
			}
			Dictionary<string, int>.Enumerator enumerator4 = rewards.GetEnumerator();
			try
			{
				while (enumerator4.MoveNext())
				{
					KeyValuePair<string, int> current = enumerator4.Current;
					StoreItemRef craftStoreItem = craftPartRewards.Find((StoreItemRef i) => i.item.id == current.Key);
					CraftPartRewardDialog.Create(craftStoreItem, current.Value, index == 0, (System.Action)null);
					index++;
				}
			}
			finally
			{
				((IDisposable)enumerator4).Dispose();
			}
			yield return null;
		}

		/// <summary>
		/// Scrolls until the plate for storeItemId sits at _focusPlatePosition. It first keeps
		/// scrolling at speed until a matching plate is 0.3 to 0.5 of the viewport width left of
		/// the focus point, then approaches that plate; it ends within one unit of the point or
		/// after FOCUS_MAX_TIME seconds.
		/// </summary>
		private IEnumerator FocusOn(string storeItemId, float speed, bool smooth, float damping, bool forceStop)
		{
			ToggleDragEnabled(false);
			MysteryBoxContentItemPlate focusedPlate = null;
			bool focused = false;
			float maxSpeed = 0f;
			float maxDist = 0f;
			float timeoutTime = FOCUS_MAX_TIME;
			while (!focused)
			{
				if (focusedPlate == null)
				{
					List<MysteryBoxContentItemPlate>.Enumerator enumerator = _plates.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							MysteryBoxContentItemPlate current = enumerator.Current;
							if (current.Item.id == storeItemId)
							{
								float x = GetViewPosXForPlate(current);
								float dist = _focusPlatePosition - x;
								// With the focus point at 0.5, this accepts a plate at viewport x
								// between 0 and 0.2, so each approach starts from a similar
								// distance, which is kept as maxDist.
								if (dist > 0.3f && dist < 0.5f)
								{
									focusedPlate = current;
									maxSpeed = speed;
									maxDist = dist;
									break;
								}
							}
						}
					}
					finally
					{
						((IDisposable)enumerator).Dispose();
					}
					ScrollView.MoveRelative(new Vector3(UnityEngine.Time.deltaTime * speed, 0f, 0f));
				}
				else
				{
					float currentDist = _focusPlatePosition - GetViewPosXForPlate(focusedPlate);
					// Converts the viewport fraction to scroll units with Utils.GetWidth, the same
					// width that Awake gives the clip region.
					float localDist = currentDist * Utils.GetWidth();
					timeoutTime -= UnityEngine.Time.deltaTime;
					if (Mathf.Abs(localDist) <= 1f || timeoutTime < 0f)
					{
						focused = true;
					}
					else
					{
						float distFactor = currentDist / maxDist;
						float delta = 0f;
						if (forceStop)
						{
							delta = UnityEngine.Time.deltaTime * speed;
							// Once the plate reaches or passes the focus point, the row moves back
							// by the remaining distance, snapping the plate into place.
							if (localDist <= 0f)
							{
								delta = localDist;
							}
							ScrollView.MoveRelative(new Vector3(delta, 0f, 0f));
						}
						else
						{
							if (smooth)
							{
								// Holds full speed while more than half of the starting distance
								// is left, then slows linearly to 0. Example: with a quarter of
								// maxDist left, the speed is half of maxSpeed.
								speed = Mathf.Lerp(0f, maxSpeed, distFactor * 2f);
							}
							// Without smooth, the row moves by dt times damping of the remaining
							// distance each frame; Init's damping of 10 at 60 fps closes about 17%
							// of it per frame.
							delta = ((!smooth) ? Mathf.Lerp(0f, localDist, UnityEngine.Time.deltaTime * damping) : (UnityEngine.Time.deltaTime * speed * Mathf.Sign(localDist)));
							ScrollView.MoveRelative(new Vector3(delta, 0f, 0f));
						}
					}
				}
				yield return new WaitForEndOfFrame();
			}
			ToggleDragEnabled(true);
			yield return null;
		}

		protected override void Awake()
		{
			base.Awake();
			// Makes the scroll view's clip region as wide as the value from Utils.GetWidth.
			UIPanel panel = ((Component)ScrollView).GetComponent<UIPanel>();
			Vector4 baseClipRegion = panel.baseClipRegion;
			baseClipRegion.z = Utils.GetWidth();
			panel.baseClipRegion = baseClipRegion;
			// Finds the labels by name, so CongratulationLabel needs children named PrizeLabel and
			// Label.
			_prizeLabel = ((Component)CongratulationLabel.transform.Find("PrizeLabel")).GetComponent<LabelLocalization>();
			_congratulationLabel = ((Component)CongratulationLabel.transform.Find("Label")).gameObject;
		}

		private void LateUpdate()
		{
			// After Init resets _appearAnimationTime, plates fade in over 0.4 seconds and grow
			// with a circOut ease over 0.2 seconds; Lerp holds both at 1 after that.
			float appearAlpha = Mathf.Lerp(0f, 1f, _appearAnimationTime / 0.4f);
			float appearScale = UIAnimation.Interpolators.circOut(Mathf.Lerp(0.01f, 1f, _appearAnimationTime / 0.2f), 0f, 1f, 1f);
			_appearAnimationTime += UnityEngine.Time.deltaTime;
			_itemLabelsAlpha = Mathf.MoveTowards(_itemLabelsAlpha, 1f, UnityEngine.Time.deltaTime * 2f);
			float widthFactor = (!_onlyCenteredItemVisible) ? WidthFactor : 4f;
			Interpolators.Interpolator interpolator = Interpolators.GetInterpolator(ScaleEasing);
			List<MysteryBoxContentItemPlate>.Enumerator enumerator = _plates.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					MysteryBoxContentItemPlate plate = enumerator.Current;
					float viewPosX = GetViewPosXForPlate(plate);
					// focusFactor is 1 at the focus point and falls linearly to 0. Example: with
					// WidthFactor 1, a plate at x 0.6 gets 1 - 0.2 = 0.8; with factor 4, any plate
					// more than 0.125 away gets 0.
					float focusFactor = 1f - Mathf.Clamp(2f * Mathf.Abs(viewPosX - _focusPlatePosition) * widthFactor, 0f, 1f);
					float eased = interpolator(focusFactor, 0f, 1f, 1f);
					float scale = Mathf.Lerp(ScaleFrom, ScaleTo, eased) * appearScale;
					plate.cachedTransform.localScale = new Vector3(scale, scale, scale);
					float alpha = Mathf.Lerp(AlphaFrom, AlphaTo, eased) * appearAlpha;
					plate.Widget.alpha = alpha;
					plate.Label.alpha = _itemLabelsAlpha * (1f - Mathf.Clamp(2f * Mathf.Abs(viewPosX - _focusPlatePosition) * LabelAlphaFactor, 0f, 1f));
				}
			}
			finally
			{
				((IDisposable)enumerator).Dispose();
			}
		}

		/// <summary>
		/// Puts the screen back in its idle state for _sItem: name and description, hidden reward
		/// views and buttons, new buy buttons and plates, then an intro focus on the first plate.
		/// </summary>
		private void Init()
		{
			ItemName.nonLocalizedText = Env.play.GetLocalizedName(_sItem);
			ScreensManager.Instance.ChatView.SetDisabled(false);
			ToggleCongratulationBundle(false);
			((Component)ItemName).gameObject.SetActive(true);
			((Component)ItemDescription).gameObject.SetActive(true);
			((Component)RewardScrollView).gameObject.SetActive(false);
			((Component)animBundle).gameObject.SetActive(false);
			StoreItemRef storeItemRef = Env.play.reference.Get<StoreItemRef>(_sItem.items.First().storeItemId);
			string itemText = Strings.GetStringFormat(storeItemRef.Get_lid(), storeItemRef.Get_amount());
			bool canBeAdded = Env.store.CanBeAdded(storeItemRef.item.id, string.Empty);
			// The description names the first prize only when that prize can still be added;
			// otherwise it uses the generic text.
			ItemDescription.nonLocalizedText = ((!canBeAdded) ? Strings.GetString("LID_MYSTERY_BOX_GENERIC_DESCRIPTION") : Strings.GetStringFormat("LID_MYSTERY_BOX_DESCRIPTION", itemText));
			RewardDragCollider.SetActive(false);
			ToggleClaimButton(false);
			ToggleStopButton(false);
			ToggleBlocker(false);
			ToggleOnlyCenteredItemVIsible(false);
			SetupBuyButtons();
			PopulateItems();
			_appearAnimationTime = 0f;
			// Stops any spin or focus still running before the intro focus, which scrolls at 2000
			// with damping 10 and no smooth slowdown.
			StopAllCoroutines();
			_focusPlatePosition = 0.5f;
			if (_plates.Count() > 0)
			{
				StartCoroutine(FocusOn(_plates.First().Item.id, 2000f, false, 10f, false));
			}
			StartCoroutine(ReinitPlates());
		}

		/// <summary>
		/// After one frame, turns each active plate off and on again, so its enable handlers run
		/// again after the row is laid out.
		/// </summary>
		private IEnumerator ReinitPlates()
		{
			yield return new WaitForEndOfFrame();
			List<MysteryBoxContentItemPlate>.Enumerator enumerator = _plates.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					MysteryBoxContentItemPlate current = enumerator.Current;
					if (((Component)current).gameObject.activeSelf)
					{
						((Component)current).gameObject.SetActive(false);
						((Component)current).gameObject.SetActive(true);
					}
				}
			}
			finally
			{
				((IDisposable)enumerator).Dispose();
			}
		}

		private void ToggleCongratulationBundle(bool toggle, bool shortVersion = false)
		{
			CongratulationLabel.gameObject.SetActive(toggle);
			if (toggle)
			{
				_congratulationLabel.SetActive(true);
				((Component)_prizeLabel).gameObject.SetActive(true);
				UIWidget prizeWidget = ((Component)_prizeLabel).GetComponent<UIWidget>();
				Color color = prizeWidget.color;
				// Resets the prize label's alpha to 0 each time the bundle is shown.
				prizeWidget.color = new Color(color.r, color.g, color.b, 0f);
			}
			if (shortVersion)
			{
				// shortVersion keeps the container visible but hides both labels inside it.
				_congratulationLabel.SetActive(false);
				((Component)_prizeLabel).gameObject.SetActive(false);
			}
		}

		private void PopulateItems()
		{
			RemoveAllItems();
			// Fewer than 8 prizes are repeated in whole cycles until there are more than 8 plates.
			// Example: 3 prizes give (8 / 3 + 1) * 3 = 9 plates; 8 or more give one plate each.
			int plateCount = (_sItem.items.Count < 8) ? ((8 / _sItem.items.Count + 1) * _sItem.items.Count) : _sItem.items.Count;
			int initialPlateCount = plateCount;
			for (int i = 0; i < plateCount; i++)
			{
				int itemIndex = i % _sItem.items.Count;
				MysteryBoxRef.MysteryBoxItem mysteryBoxItem = _sItem.items[itemIndex];
				StoreItemRef storeItemRef = Env.play.reference.Get<StoreItemRef>(mysteryBoxItem.storeItemId);
				if (storeItemRef != null && Env.store.CanBeAdded(storeItemRef.item.id, string.Empty))
				{
					MysteryBoxContentItemPlate mysteryBoxContentItemPlate = MysteryBoxContentItemPlate.Create();
					Utils.PlaceUnderAndApplyLayer(mysteryBoxContentItemPlate.gameObject, ((Component)Grid).transform);
					mysteryBoxContentItemPlate.Init(storeItemRef, itemIndex == 0);
					_plates.Add(mysteryBoxContentItemPlate);
				}
				else if (_plates.Count != 0 || plateCount / initialPlateCount < 2)
				{
					plateCount++;
				}
			}
			Grid.SortBasedOnScrollMovement();
			ScrollView.ResetPosition();
		}

		private float GetViewPosXForPlate(MysteryBoxContentItemPlate plate)
		{
			// Viewport x of the plate's center, from 0 at the left edge to 1 at the right.
			return _camera.WorldToViewportPoint(plate.cachedTransform.position).x;
		}

		private void RemoveAllItems()
		{
			_plates.ForEach(delegate(MysteryBoxContentItemPlate i)
			{
				i.Remove();
			});
			_plates.Clear();
		}

		/// <summary>
		/// Stops the intro focus or any earlier spin before starting the spin for the new rewards.
		/// </summary>
		private void OnItemGiven(List<KeyValuePair<string, System.Action>> rewardsAndActions)
		{
			StopAllCoroutines();
			StartCoroutine(SpinCoroutine(rewardsAndActions));
		}

		private void SetupBuyButtons()
		{
			// A free box shows only the free-spin button or the prompt to watch more videos, never
			// the paid buttons.
			if (_sItem.is_free)
			{
				HideBuyButtons();
				// The player's count of free spins chooses the button; the free button's label
				// shows that count.
				long countableItemCount = Env.play.rules.gameState.Inventory.GetCountableItemCount(_sItem.GetFreeSpinCountableRef().id);
				if (countableItemCount > 0)
				{
					((Component)BuyButtonFree).gameObject.SetActive(true);
					BuyButtonFree.InitRegular(_sItem, delegate
					{
						OnBuyFree(_sItem, CountableItemType.distinct_by_id, 1L);
					});
					BuyButtonFreeLabel.nonLocalizedText = Strings.GetStringFormat("LID_SPIN_FOR_FREE_BUTTON", countableItemCount);
					WatchMoreVideos.gameObject.SetActive(false);
				}
				else
				{
					WatchMoreVideos.gameObject.SetActive(true);
				}
				((Component)BuyButtonAlternative).gameObject.SetActive(false);
				return;
			}
			((Component)BuyButtonFree).gameObject.SetActive(false);
			WatchMoreVideos.gameObject.SetActive(false);
			// Resets both paid buttons to the Normal state before they are shown again.
			UIUtil.SetUIButtonState(((Component)BuyButtonNormal).gameObject, UIButtonColor.State.Normal);
			UIUtil.SetUIButtonState(((Component)BuyButtonAlternative).gameObject, UIButtonColor.State.Normal);
			((Component)BuyButtonNormal).gameObject.SetActive(true);
			BuyButtonNormal.InitRegular(_sItem, delegate(CountableItemType c, long p)
			{
				OnBuy(_sItem, c, p);
			});
			if (_alternativeItem != null)
			{
				((Component)BuyButtonAlternative).gameObject.SetActive(true);
				BuyButtonAlternative.InitRegular(_alternativeItem, delegate(CountableItemType c, long p)
				{
					OnBuy(_alternativeItem, c, p);
				});
				// The alternative button's label shows the other box's amount.
				BuyButtonAlternativeLabel.nonLocalizedText = Strings.GetStringFormat("LID_SPIN_X", _alternativeItem.Get_amount());
			}
			else
			{
				((Component)BuyButtonAlternative).gameObject.SetActive(false);
			}
		}

		protected override void HideBuyButtons()
		{
			((Component)BuyButtonNormal).gameObject.SetActive(false);
			((Component)BuyButtonAlternative).gameObject.SetActive(false);
			((Component)BuyButtonFree).gameObject.SetActive(false);
		}

		private void ToggleClaimButton(bool show)
		{
			ClaimButton.SetActive(show);
		}

		private void ToggleStopButton(bool show)
		{
			StopButton.SetActive(show);
		}

		private void ToggleDragEnabled(bool dragEnabled)
		{
			DragCollider.SetActive(dragEnabled);
		}

		private void ToggleScreenSwitchEnabled(bool switchEnabled)
		{
			ScreensManager.Instance.IsSwitchEnabled = switchEnabled;
		}

		private void ToggleOnlyCenteredItemVIsible(bool toggle)
		{
			_onlyCenteredItemVisible = toggle;
		}
	}
}
