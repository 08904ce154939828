using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

/// <summary>
/// The kind of scene a set of cutscene settings is for.
/// </summary>
public enum FinalSequenceType
{
	PVEWin,
	Fail,
	Intel,
	Bomb,
	Stealth,
	PVPWinWithSafe,
	PVPWinWithKilling
}

/// <summary>
/// Settings of a mission-end scene: its kind and how long it lasts.
/// </summary>
public class DefaultCutsceneSettings : ScriptableObject
{
	public FinalSequenceType cutsceneType;

	public float duration = 2f;
}

/// <summary>
/// Settings of a cutscene played by the objects of the level: which objects take part (by name),
/// what each plays and when it shoots, and how long the scene lasts.
/// </summary>
public class GlobalCutsceneSettings : ScriptableObject
{
	[Serializable]
	public class CutSceneObjectSetting
	{
		public string objectName;
		public string animationName;
		public List<AnimationClip> animations = new List<AnimationClip>();

		/// <summary>
		/// Seconds into the scene when the object shoots; below zero it does not.
		/// </summary>
		public float shotTime = -1f;
	}

	public List<CutSceneObjectSetting> objects = new List<CutSceneObjectSetting>();

	public float duration = 3f;
}

/// <summary>
/// An object put into the scene for the cutscene only.
/// </summary>
[Serializable]
public class CutsceneDecorationObject
{
}

/// <summary>
/// An object the player holds on one of its dummies during the cutscene.
/// </summary>
[Serializable]
public class CutsceneObjectOnPlayerDummy
{
}

/// <summary>
/// An object of the scene that plays a clip during the cutscene.
/// </summary>
[Serializable]
public class CutsceneAnimatedObject
{
}

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The tags of the mission cutscenes. Each scene has a type tag; a body skin may map it to its
	/// own settings tag, the tag of the optional assets that hold the settings.
	/// </summary>
	public static class CutsceneConsts
	{
		public static string GetObjectiveCutsceneRefId(ObjectiveFinalSequenceType sequenceType)
		{
			switch (sequenceType)
			{
				case ObjectiveFinalSequenceType.Intro: return "intro";
				case ObjectiveFinalSequenceType.PVEWin: return "pve_win";
				case ObjectiveFinalSequenceType.FailByDeath: return "fail_death";
				case ObjectiveFinalSequenceType.FailByTime: return "fail_time";
				case ObjectiveFinalSequenceType.BombWin: return "bomb_win";
				case ObjectiveFinalSequenceType.BombFail: return "bomb_fail";
				case ObjectiveFinalSequenceType.StealthWin: return "stealth_win";
				case ObjectiveFinalSequenceType.StealthFail: return "stealth_fail";
				case ObjectiveFinalSequenceType.Intel: return "intel";
				case ObjectiveFinalSequenceType.BulletCamera: return "bullet_camera";
				case ObjectiveFinalSequenceType.PVPWin: return "pvp_win";
				case ObjectiveFinalSequenceType.PVPPreWin: return "pvp_pre_win";
				default: return sequenceType.ToString();
			}
		}

		/// <summary>
		/// The skin's settings tag for the scene, or the scene's type tag when the skin has none.
		/// </summary>
		public static string GetObjectiveCutsceneTag(ObjectiveFinalSequenceType sequenceType, PlayerBodySkinRef skin)
		{
			string typeTag = GetObjectiveCutsceneRefId(sequenceType);
			if (skin != null && skin.cutscenesMap != null)
			{
				var entry = skin.cutscenesMap.Find(c => c.type_tag == typeTag);
				if (entry != null && !string.IsNullOrEmpty(entry.settings_tag))
					return entry.settings_tag;
			}
			return typeTag;
		}
	}
}
