/*
 * Holds settings data for a cutscene: fade colors and curves, a time-scale curve, character
 * animation clips, weapon-placement flags, lists of scene objects, and the name of a center
 * object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PVPWinInRoomCutsceneSettings : DefaultCutsceneSettings
{
	public Color    fadeEffectColor;
	public Color    fadeEffectColorInverted;
	public AnimationCurve fadeCurve;
	public AnimationCurve timeScaleCurve;
	public float    finishUnfadeLength;

	/// <summary>
	/// Lists start empty rather than null, so readers can iterate them before anything is added.
	/// </summary>
	public List<AnimationClip> aiAnimations = new List<AnimationClip>();

	public bool playerWithWeaponOnHands;

	public bool playerWithWeaponOnSpine;

	public List<CutsceneDecorationObject> decorationObjects = new List<CutsceneDecorationObject>();

	public List<CutsceneObjectOnPlayerDummy> playerDummyAndObjects = new List<CutsceneObjectOnPlayerDummy>();

	public List<CutsceneAnimatedObject> sceneAnimatedObjects = new List<CutsceneAnimatedObject>();

	public string sceneCenterObjectName;
}
