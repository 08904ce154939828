/*
 * Shows one message at a time through an auto-play animation. A message that arrives mid-play is
 * stored and shown when the longest animation completes; otherwise the object deactivates.
 */
using UnityEngine;
using Zenmetor.UIAnimation;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
[RequireComponent(typeof(UIAnimationAutoPlay))]
public class UIHintMessage : MonoBehaviour
{
	public LabelLocalization label;

	private UIAnimationAutoPlay _anim;
	private string _msg;
	private bool _playOnHide;

	public void Show(string msg)
	{
		if (string.IsNullOrEmpty(msg))
			return;

		// The message is stored before Start caches the animation, so Start shows it. Only the
		// latest message is kept.
		_msg = msg;

		if (_anim == null)
			return;

		if (!_anim.IsPlaying())
		{
			Play();
		}
		else
		{
			// Wait until current message is hiden.
			_playOnHide = true;
		}
	}

	// Use this for initialization
	void Start ()
	{
		_anim = GetComponent<UIAnimationAutoPlay>();
		_anim.collectedAnimations.GetLongest().onComplete += OnMsgHidden;

		if (!string.IsNullOrEmpty(_msg))
			Play();
		else
			gameObject.SetActive(false);
	}

	private void OnMsgHidden()
	{
		if (_playOnHide)
		{
			Play();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	private void Play()
	{
		gameObject.SetActive(true);
		_playOnHide = false;
		label.nonLocalizedText = _msg;
		_anim.Play();
	}

}
}
