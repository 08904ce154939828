/*
 * Contract for an object a cutscene drives: it holds per-object settings, plays animations and
 * sounds, and places, hides or drops objects at named dummies.
 */
using UnityEngine;

public interface ICutSceneObject
{
    GlobalCutsceneSettings.CutSceneObjectSetting settings { get;set; } 
    Transform transform {get;}
	/// <summary>
	/// The target is a nullable Vector3, so implementations must handle calls without one.
	/// </summary>
	void Shot(Vector3? target);
	void AddAnimation(AnimationClip clip);
	void PlayAnimation(string clipName);
    void PlaceObjectToDummy(GameObject obj, string dummyName, Vector3 offset);
    void HideAllUnderDummy(string dummyName, bool clearable);
    void DropFromDummy(string dummyName);
    void PlaySoundOnDummy(string dummyName, string soundId);
    void EndCutScene();
    void ClearSounds();
}
