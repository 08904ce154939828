/*
 * Shows a text message using a show clip and a hide clip of a legacy Animation, with an optional
 * auto-hide after ShowTime seconds. Showing while the object is already active plays the hide clip
 * and keeps the new text in _newMessage. OnHideAnimationCompleted then either starts the show
 * sequence with that text or deactivates the object. While a clip plays, _alpha is copied into the
 * label and the background every frame, and clip speeds are scaled so the clips ignore timeScale.
 */
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
[RequireComponent(typeof(Animation))]
public class HintMessage : MonoBehaviour
{
	private Animation _anim;

	public LabelLocalization Label;
	public UISprite Background;

	public bool AutoHide;
	public float ShowTime;

	private UILabel _uiLabel;
	private float _backgroundInitialAlpha;
	private float _activeTime;

	private string _newMessage;
	/// <summary>
	/// This is only compared by reference in ShowLocalized, so repeated calls for the same element
	/// don't restart the message; HideImmediate clears it.
	/// </summary>
	private object _activeElement;

	[HideInInspector]
	public float _alpha;

	public void ShowLocalized(string messageId, object activeElement)
	{
		// If this is the same, ignore. This is usefull when, for example playing combo,
		// or pressing space sprees.
		if (_activeElement != activeElement)
		{
			_activeElement = activeElement;
			Show(Strings.GetString(messageId));
		}
	}

	public void Show(string message)
	{
		if (!gameObject.activeSelf)
		{
			StartShowSequence(message);
		}
		else
		{
			// Jump to the hide state and display the new message afterwards.
			HideAndShowNew(message);
		}
	}

	public void Hide()
	{
		// Returning early keeps a message queued by HideAndShowNew from being wiped while the hide
		// clip is running.
		if (_anim.IsPlaying(ANIM_HIDE))
			return;

		_newMessage = null;
		StartHideSequence();
	}

	public void HideAndShowNew(string message)
	{
		_newMessage = message;
		StartHideSequence();
	}

	public void HideImmediate()
	{
		_anim.Stop();
		gameObject.SetActive(false);
		_activeElement = null;
	}

	private void Awake()
	{
		_anim = GetComponent<Animation>();

		_uiLabel = Label.GetComponent<UILabel>();
		_backgroundInitialAlpha = Background.alpha;
		_alpha = 0f;
		// The message starts fully transparent, and the background keeps its inspector alpha as
		// the maximum.
		AdjustAlpha();
	}

	private void Update()
	{
		if (_anim.isPlaying)
		{
			AdjustAlpha();
			AdjustAnimationsSpeed();
		}
		else
		{
			if (AutoHide)
			{
				// Dividing by timeScale counts unscaled time: at timeScale 0.5, a deltaTime of
				// 0.01 counts as 0.02 seconds. When timeScale is near zero, the countdown pauses.
				if (Time.timeScale > float.Epsilon)
					_activeTime -= Time.deltaTime / Time.timeScale;
				if (_activeTime <= 0f)
					Hide();
			}
		}
	}


	public void OnHideAnimationCompleted()
	{
		if (_newMessage != null)
			StartShowSequence(_newMessage);
		else
			HideImmediate();
	}


	private void StartShowSequence(string message)
	{
		Debug.Log(message);
		Label.nonLocalizedText = message;
		gameObject.SetActive(true);
		_anim.Play(ANIM_SHOW);
		_activeTime = ShowTime;
	}

	private void StartHideSequence()
	{
		_anim.Play(ANIM_HIDE);
	}

	private void AdjustAlpha()
	{
		_uiLabel.alpha = _alpha;
		Background.alpha = _alpha * _backgroundInitialAlpha;
	}

	private void AdjustAnimationsSpeed()
	{
		if (Time.timeScale > float.Epsilon)
		{
			// At timeScale 0.5 the speed is 2, so the clip takes the same real time as at normal
			// speed.
			_anim[ANIM_HIDE].speed = 1f / Time.timeScale;
			_anim[ANIM_SHOW].speed = 1f / Time.timeScale;
		}
	}

	// const string's cannot be exposed to Unity inspector - of course.
	private const string ANIM_SHOW = "HintMessageShow";
	private const string ANIM_HIDE = "HintMessageHide";
}
}
