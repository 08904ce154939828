/*
 * Drives the first-person hands model. Init subscribes to final-sequence messages, spawns the
 * hands prefab for the equipped body skin, and reparents the hands and the first-person camera.
 * Visibility is switched by moving the hands between the "Ally" and "Invisible" layers, not by
 * enabling objects. The show and hide helpers start a legacy Animation clip and store one pending
 * callback in _onAnimationEnded. Update fires that callback once the clip stops, so the owner must
 * call Update every frame. Starting another show or hide replaces any callback still pending.
 */
using UnityEngine;
using System;


namespace Zenmetor.ContractKiller3 {

public class FirstPersonBehaviour : Message.ISubscriber, MessageFinalSequence.ISubscriber {

    private const string ANIM_IDLE = "HandsIdle";
    private const string ANIM_APPEAR = "HandsAppearance";
    private const string ANIM_DISAPPEAR = "HandsDisappearance";
    private const string ANIM_ZOOM_IN = "HandsZoomIn";
    private const string ANIM_ZOOM_OUT = "HandsZoomOut";
    private const string ANIM_SHOOT = "HandsShot";

    private PlayerHands _hands;
    private Action _onAnimationEnded;
    
    public Transform WeaponAttachment {
        get { return _hands.WeaponMountTransform; }
    }

    private Animation CurrentWeaponAnimation {
        get { return _hands.Animation; }
    }

    public void Init() {
        GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
        LoadHands();
        PrepareHands();
    }

    public void Cleanup() {
        _hands = null;
        _onAnimationEnded = null;
        GameMessenger.Get<MessageFinalSequence>().Unsubscribe(this);
    }
    
    public void PlayShootAnim() {
        // Stop halts whatever clip is running, including an earlier shot, before the shot clip
        // plays.
        CurrentWeaponAnimation.Stop();
        CurrentWeaponAnimation.Play(ANIM_SHOOT);
    }

    public void AppearWeapon(Action onComplete) {
        ShowWeaponWithAnimation(ANIM_APPEAR, onComplete);
    }

    public void DissapearWeapon(Action onComplete) {
        HideWeaponWithAnimation(ANIM_DISAPPEAR, onComplete);
    }

    /// <summary>
    /// This switches visibility at once, with no clip and no callback, and leaves any pending
    /// callback in place.
    /// </summary>
    public void ZoomInstant(bool stateInOut) {
        SetHandsActive(stateInOut);
    }

    /// <summary>
    /// The hands stay visible while the zoom-in clip plays and go invisible only when it ends.
    /// </summary>
    public void ZoomIn(Action onComplete) {
        HideWeaponWithAnimation(ANIM_ZOOM_IN, onComplete);
    }

    public void ZoomOut(Action onComplete) {
        ShowWeaponWithAnimation(ANIM_ZOOM_OUT, onComplete);
    }

    public void IdleWeapon() {
        CurrentWeaponAnimation.CrossFade(ANIM_IDLE);
    }

    public void Update() {
        if (_onAnimationEnded != null && !CurrentWeaponAnimation.isPlaying) {
            // The field is cleared before the call, so a callback that starts another animation
            // keeps its own new callback.
            Action action = _onAnimationEnded;
            _onAnimationEnded = null;
            action();
        }
    }

    public void OnFinalSequence (MessageFinalSequence.Type type) {
        if (type == MessageFinalSequence.Type.Finished) {
            SetHandsActive(false);
        }
    }

    private void LoadHands() {
        var skin = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.PlayerBodySkinRef>(Env.play.rules.gameState.Inventory.GetEquippedBodySkin());
        _hands = Utils.LoadAndInstantiate(skin.handsPrefab).GetComponent<PlayerHands>();
        // The hands start hidden until an appear or zoom-out animation shows them.
        SetHandsActive(false);
    }

    private void PrepareHands() {
        Utils.PlaceUnder(_hands.gameObject, GameplayController.PlayerController.PlayerCameraController.HandsRoot);
        var fsc = GameplayController.PlayerController.PlayerCameraController.FirstPersonCamera;
        Utils.PlaceUnder(fsc.gameObject, _hands.CameraMountTransform);
        // The camera sits on the hands' camera mount and is turned 180 degrees about its local up
        // axis.
        fsc.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up);
    }

    private void HideWeaponWithAnimation(string animID, Action onComplete) {
        CurrentWeaponAnimation.Play(animID);
        SetHandsActive(true);
        _onAnimationEnded = () => {
            // Hiding completes by moving the hands to the invisible layer before the caller's
            // callback runs.
            SetHandsActive(false);
            if (onComplete != null) { onComplete(); }
        };
    }

    private void ShowWeaponWithAnimation(string animID, Action onComplete) {
        SetHandsActive(true);
        CurrentWeaponAnimation.Play(animID);
        _onAnimationEnded = () => {
            // When the show animation finishes, the protagonist's PlayerWeaponBehaviour is told
            // the appear animation is done, and only then is the caller's callback invoked.
            var weapon = GameplayController.PlayerController.Protagonist.weaponBehaviour as PlayerWeaponBehaviour;
            weapon.FinishAppearingWeaponAnimation();
            LangUtils.InvokeEvent(onComplete);
        };
    }

    private void SetHandsActive(bool active) {
        if (active) {
            Utils.SetObjectLayer(_hands.gameObject, LayerMask.NameToLayer("Ally"));
        } else {
            Utils.SetObjectLayer(_hands.gameObject, LayerMask.NameToLayer("Invisible"));
        }
    }
}

}
