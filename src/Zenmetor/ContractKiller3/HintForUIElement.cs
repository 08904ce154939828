/*
 * Shows one localized hint above or below a widget, loaded from a prefab and parented under that
 * widget's transform. ShowHint stops any hint already showing, creates a new one and calls Init.
 * Init places the label, shifts it sideways to keep it on screen, records the container's world
 * position and starts the animation. The finish handler set in Start removes the element and
 * clears the static instance. Update stops the animation early once the container has moved, so
 * the hint goes away when its widget slides or scrolls.
 */
using System;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
public class HintForUIElement : UIElement
{
	private const string HINT_PREFAB = "GUI/Common/Prefabs/HintForUIElement";

	public enum Place { Top, Bottom }

	[Range(0, 100)] public int voffset = 20;

	public Place place;
	public UIWidget container;
	public LabelLocalization hint;
	public UIAnimation.UIAnimation player;
	public UIWidget bg;

	private Vector3 _initialPosition;

	/// <summary>
	/// Holds the hint currently shown: ShowHint replaces it and RemoveAndClearInstance resets it to
	/// null.
	/// </summary>
	private static HintForUIElement _instance;

	private void Start()
	{
		player.onFinish = RemoveAndClearInstance;
	}

	private void Update()
	{
		// NOTE: Can't detect vertical movement, because hint is triggered at UIEventTrigger.OnHover
		//  and because there is NO surround region. Moving sprite is triggered by moving the cursor
		// away from current region, which leads to end of hover state.
		var dist = (_initialPosition - container.cachedTransform.position).sqrMagnitude;
		// The squared distance is compared, so 0.01 means a world-space move of 0.1 units since
		// Init.
		if (dist >= 0.01f)
			player.Stop(); // Cb: OnFinish.
	}

	// _________________________________________________________________________

	private void RemoveAndClearInstance()
	{
		if (IsActive())
			Remove();

		_instance = null;
	}

	public static void ShowHint(UIWidget widget, string hintLid)
	{
		if (widget == null)
			return;

		// Only one hint is kept, so the previous hint's animation is stopped before a new hint
		// takes its place in _instance.
		if (_instance != null)
			_instance.player.Stop();

		HintForUIElement ins = CreateNGUI<HintForUIElement>(HINT_PREFAB, widget.cachedTransform);
		if (ins == null)
			return;

		_instance = ins;
		_instance.Init(widget, hintLid);
	}

	// _________________________________________________________________________
	// Extending 'widget'

	public static UIWidget AddHintHelper(MonoBehaviour host, string callbackName)
	{
		// The collider, trigger and widget must all sit on the same object found under host. If
		// any one is missing, the method returns null and registers no callback.
		Collider collider = host.GetComponentInChildren<Collider>();
		if (collider == null)
			return null;

		UIEventTrigger evtTrigger = collider.GetComponent<UIEventTrigger>();
		if (evtTrigger == null)
			return null;

		UIWidget widget = collider.GetComponent<UIWidget>();
		if (widget == null)
			return null;

		evtTrigger.onClick.Add(new EventDelegate(host, callbackName));
		return widget;
	}

	// _________________________________________________________________________

	private void Init(UIWidget element, string hintLid)
	{
		hint.nonLocalizedText = Strings.GetString(hintLid);

		Vector3[] corners = element.localCorners;

		Vector3 pos = Vector3.zero;
		switch (place)
		{
			case Place.Top:
				hint.label.pivot = UIWidget.Pivot.Bottom;
				// The larger y of the first two corners is the element's top edge. With edges at
				// -20 and 20 and a voffset of 20, the label goes to y 40 and is pivoted on its
				// bottom.
				float a = Mathf.Max(corners[0].y, corners[1].y);
				pos += (a + voffset) * Vector3.up;
				break;
			case Place.Bottom:
				hint.label.pivot = UIWidget.Pivot.Top;
				float b = Mathf.Min(corners[0].y, corners[1].y);
				pos += (b - voffset) * Vector3.up;
				break;
		}
		hint.label.cachedTransform.localPosition = pos;

		// Shift horizontally to keep the hint inside the screen.
		Vector3[] worldCorners = container.worldCorners;
		Camera cam = UICamera.currentCamera;

		float d = cam.WorldToScreenPoint(worldCorners[0]).x;
		float e = cam.WorldToScreenPoint(worldCorners[3]).x;
		float f = Screen.width - e;
		// This is screen pixels per container unit. A container 200 units wide that spans 400
		// pixels gives 2.
		float unitWidth = (e - d) / container.width;

		// The screen overflow is converted to local units and truncated toward zero. For example,
		// d = -30 with unitWidth 2 gives k = 15, which moves the label 15 units right; f = -30
		// gives k = -15.
		int k = 0;
		if (d < 0)
			k = -(int)(d / unitWidth);
		else if (f < 0)
			k =  (int)(f / unitWidth);

		if (k != 0)
			hint.label.cachedTransform.localPosition += k * Vector3.right;

		// save initial position
		_initialPosition = container.cachedTransform.position;

		// Go !
		player.Play();
	}
}
}
