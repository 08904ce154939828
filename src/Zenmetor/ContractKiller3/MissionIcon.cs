/*
 * Styles a mission icon. SetUnavailable recolours the listed widgets. SetWeaponType sets the
 * weapon label and swaps the container's icon for one loaded from the weapon type's path. Update
 * replays an optional UIAnimationAutoPlay at intervals governed by AnimationsDelay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
public class MissionIcon : MonoBehaviour
{
	[Serializable]
	public class WidgetColor
	{
		public UIWidget Widget;
		public Color Color;
	}

	public List<WidgetColor> WidgetColorsWhenUnavailable = new List<WidgetColor>();

	public Transform DistanceIconOffset;
	public Color DistanceIconBGColor;
	public Transform StackIconOffset;
	public LabelLocalization WeaponTypeLabel;
	public Transform WeaponTypeIconContainer;
	public bool UseAlternateIconSet;

	public float AnimationsDelay = 5.0f;
	private UIAnimationAutoPlay _animations;
	private DoRarely _animationsDoRarely = new DoRarely();

	public void SetUnavailable()
	{
		foreach(WidgetColor wc in WidgetColorsWhenUnavailable)
		{
			// Null entries in the list are skipped.
			if(wc != null)
			{
				wc.Widget.color = wc.Color;
			}
		}
	}

	public void SetWeaponType( WeaponType type )
	{
		if ( WeaponTypeLabel != null )
		{
			WeaponTypeLabel.nonLocalizedText = UIUtil.GetLocalizedIconName( type );
		}

		if ( WeaponTypeIconContainer != null )
		{
			// Old icons are removed first, so repeated calls leave a single icon.
			WeaponTypeIconContainer.DestroyChildren();

			// UseAlternateIconSet chooses which of the two path lookups gives the prefab.
			GameObject icon = Utils.LoadAndInstantiate( !UseAlternateIconSet
					? Env.play.GetWeaponTypeIconPath( type )
					: Env.play.GetAlternateWeaponTypeIconPath( type ) );

			UIWidget uiWidget = icon.GetComponent<UIWidget>();
			if ( uiWidget != null ) {
				uiWidget.depth = 11;
				uiWidget.alpha = 1.0f;
			}

			Utils.PlaceUnderAndApplyLayer( icon, WeaponTypeIconContainer );
		}
	}

	private void Awake()
	{
		_animations = GetComponent<UIAnimationAutoPlay>();
		_animationsDoRarely.Reset();
	}

	protected virtual void Update()
	{
		// If the object has no UIAnimationAutoPlay, nothing replays. Otherwise Play runs whenever
		// DoEvery returns true for AnimationsDelay, which defaults to 5.
		if ( _animations != null && _animationsDoRarely.DoEvery( AnimationsDelay ) )
			_animations.Play();
	}
}
}
