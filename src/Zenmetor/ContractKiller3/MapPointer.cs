/*
 * Drives a map marker whose label shows random coordinate-style text, refreshed at randomized
 * intervals, and which fades in or out through Toggle.
 */
using System;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
public class MapPointer : MonoBehaviourExt
{
	private float _time;
	private bool _active = true;

	public LabelLocalization InfoLabel;
	public UIAnimationAlphaPanel AppearAnimation;

	public float LabelUpdatePeriod = 1.0f;
	public float LabelUpdatePeriodVariance = 0.1f;

	private void Awake()
	{
	}

	private void Update()
	{
		_time -= Time.deltaTime;
		if(_time < 0.0f)
		{
			// With the defaults, the next refresh comes after 0.9 to 1.1 seconds. The integer
			// Random.Range(0, 90) yields 0 to 89.
			_time = UnityEngine.Random.Range( LabelUpdatePeriod - LabelUpdatePeriodVariance,
											LabelUpdatePeriod + LabelUpdatePeriodVariance );

			InfoLabel.nonLocalizedText = string.Format( "{0}'{1}'{2}\"\n{3}'{4}'",
				UnityEngine.Random.Range( 0, 90 ),
				UnityEngine.Random.Range( 0, 90 ),
				UnityEngine.Random.Range( 0, 90 ),
				UnityEngine.Random.Range( 0, 90 ),
				UnityEngine.Random.Range( 0, 90 ) );
		}
	}

	public void Toggle( bool toggle, Vector3 localPos )
	{
		// Repeated calls with the same state do nothing. When hiding, the object deactivates only
		// after the 0.3-second fade ends, and the position is updated only when showing.
		if ( _active == toggle )
			return;

		_active = toggle;

		AppearAnimation.from = _active ? 0 : 1;
		AppearAnimation.to = toggle ? 1 : 0;
		AppearAnimation.duration = toggle ? 0.15f : 0.30f;
		AppearAnimation.ForcePlay();

		if ( toggle )	{
			gameObject.SetActive( true );
			AppearAnimation.onFinish = null;
		}
		else {
			AppearAnimation.onFinish = () => gameObject.SetActive( false );
		}

		if ( _active )
			transform.localPosition = localPos;
	}
}
}
