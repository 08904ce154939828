/*
 * A player-held ammo weapon that a descriptor configures and that then runs per frame.
 * SetDescriptor builds the HUD icon and scope objects, copies stats into the base weapon fields,
 * attaches the silencer, sounds and animation player, and tints materials. It also resets heat and
 * crit state, so it must run before the weapon updates or fires. Update ticks the crit cooldown
 * and the heat model, and the shot checks use the overheat flag to refuse shots. View-change
 * messages swap the hip and zoom accuracy sets and set zoomMode, which the scope callbacks, visual
 * position and muzzle effect read. Each hit passes through ModifyDamage and is then wrapped in a
 * ProjectileDamageDescription for the target.
 */
using Game;
using Game.Assets;
using Game.UI;
using Zenmetor.Destructible;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.SoundManager;
using System.Collections;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Player (private) weapon specific functionallity implementation.
    /// </summary>
    public class PlayerWeapon : AmmoWeapon, Message.ISubscriber, MessageViewChangeFinished.ISubscriber, MessageViewChangeStarted.ISubscriber
    {
        /// <summary>
        /// Seconds that PlayShellCaseEffect waits after a shot before playing the shell case sound.
        /// </summary>
        private float _shellCaseDelay = 0.5f;
        /// <summary>
        /// Lid of the weapon from player profile.
        /// </summary>
        public string lid { get; private set; }
        /// <summary>
        /// Player weapon type.
        /// </summary>
        public WeaponType type { get; private set; }
        /// <summary>
        /// Visual object of the model.
        /// </summary>
        public GameObject Model { get; private set; }
        /// <summary>
        /// GUI icon in 3rd person view, if applicable.
        /// </summary>
        public GameObject HudIcon { get; private set; }
        /// <summary>
        /// GUI icon in 1st person view, if applicable.
        /// </summary>
        public GameObject HudScope { get; private set; }
        /// <summary>
        /// Time delay before reloading, if scoped in.
        /// </summary>
        public float timeBeforeReloadOnScope { get; private set; }
        /// <summary>
        /// Projectile fane type of the weapon.
        /// </summary>
        public FireType fireType { get; private set; }        
        /// <summary>
        /// Field of view when in scoped in.
        /// </summary>
        public float zoomingFov { get; private set; }
        /// <summary>
        /// Headshot multiplier.
        /// </summary>
        public float headshot_damage_multiplier { get; private set; }         
        /// <summary>
        /// Desired crosshair wander, if applicable.
        /// </summary>
        public float crosshairWander { get; private set; }
        /// <summary>
        /// Desired accuracy/dersionsity values, if applicable.
        /// </summary>
        public AccuracyDataSet Accuracy { get; private set; }
        /// <summary>
        /// Overheat time, after which a cooldown is required.
        /// </summary>
        public float overheat_time { get; private set; }
        /// <summary>
        /// Cooling time, how long it takes to cool down.
        /// </summary>
        public float cooling_time { get; private set; }

        /// <summary>
        /// Heat in seconds of firing. UpdateHeat keeps it between zero and overheat_time.
        /// </summary>
        protected float _currentHeatTime;
        /// <summary>
        /// Set when heat reaches overheat_time and cleared only when heat drains below zero, so an
        /// overheated weapon stays blocked for the whole cooldown, not just until it is slightly
        /// cooler.
        /// </summary>
        protected bool _isOverheated;
        /// <summary>
        /// Written by SetShootingState. Heat builds only while this is true.
        /// </summary>
        protected bool _isShootingStarted;
        /// <summary>
        /// Current heat value of the weapon, mininmum is zero. Firing increases it.
        /// </summary>
        public float currentHeatTime { get { return _currentHeatTime; } }
        
        /// <summary>
        /// Used reference FireRate/PlayerWeaponRef FireRate of the weapon, if applicable.
        /// </summary>
        public float fireRateUpgradeCoeff { get; private set; }
        /// <summary>
        /// True if zooming in.
        /// </summary>
        public bool zoomMode { get; private set; }

        /// <summary>
        /// Dummy transform for emitting projectiles in the firing effect script(if any). Is not needed anymore.
        /// </summary>
        public Transform bulletDummyTransform { get { return _firingDummy; } }

        /// <summary>
        /// Child names that FindDummyInTransform looks up under the model: the projectile emitter
        /// and the silencer mount.
        /// </summary>
        private string FIRST_PERSON_FIRING_DUMMY_NAME = "fire";
        private string SILENCER_DUMMY_NAME = "silencer";

        public GameObject bulletCameraProjectileEffect;
        public GameObject bulletCameraTrailEffect;
        public Animation weaponAnimatedObject;
        public AnimationCurve recoilCurve;
        /// <summary>
        /// Invoked by OccureShot after every shot. SetDescriptor adds the current scope's handler
        /// here.
        /// </summary>
        public Action ShotOccured;
        public Action<bool> SetShooting;
        /// <summary>
        /// These hold the exact delegates added for the current scope, so a later SetDescriptor can
        /// remove them before it destroys that scope.
        /// </summary>
        private Action _scopeShotOccured;
        private Action<bool> _scopeSetShooting;

        /// <summary>
        /// Level time of the previous heat step. SetDescriptor resets it so the first delta does
        /// not include time spent before configuration.
        /// </summary>
        protected float _lastUpdateTime;
        /// <summary>
        /// Total damage of one shot before it is split between bullets in ModifyDamage.
        /// </summary>
        protected float _damageValue;
        /// <summary>
        /// Fractional random spread. With 0.1, each hit gets a factor between 0.9 and 1.1.
        /// </summary>
        protected float _damageDelta;
        /// <summary>
        /// Stays null when the weapon reference has no shell case sound id, which turns off the
        /// shell case coroutine.
        /// </summary>
        private ISoundEffect _shellCaseEffect;

        /// <summary>
        /// Critical hit chance and damage multiplier.
        /// </summary>
        private float _criticalHitChance;

        /// <summary>
        /// Damage factor applied on a crit. The cooldown is how many seconds after a crit no new
        /// crit is rolled, and the timer counts it down in Update.
        /// </summary>
        private float _criticalHitDamageMultiplier;
        private float _criticalHitCooldown;
        private float _criticalHitCooldownTimer;

        /// <summary>
        /// Created only when weaponAnimatedObject is assigned, so OccureShot checks it for null.
        /// </summary>
        private WeaponAnimationPlayer _weaponAnimationPlayer;

        /// <summary>
        /// The two accuracy sets that ChangeAccuracySet swaps between on view changes.
        /// </summary>
        private AccuracyDataSet _accuracyHip;
        private AccuracyDataSet _accuracyZoom;

        public bool have_scope { get; private set; }

        /*MonoBehaviour*/
        protected override void Awake()
        {
            // The subscriptions made here are removed in OnDestroy, so the messenger keeps no
            // reference to a destroyed weapon.
            base.Awake();

            GameMessenger.Get<MessageViewChangeFinished>().Subscribe(this);
            GameMessenger.Get<MessageViewChangeStarted>().Subscribe(this);
        }

        protected override void Start()
        {
            base.Start();
            // Uses the same "Ally" layer that SetDescriptor gives the model.
            if (muzzleEffect != null) muzzleEffect.SetLayer(LayerMask.NameToLayer("Ally"));
        }        

        protected override void OnDestroy()
        {
            GameMessenger.Get<MessageViewChangeFinished>().Unsubscribe(this);
            GameMessenger.Get<MessageViewChangeStarted>().Unsubscribe(this);
            base.OnDestroy();
        }

        /// <summary>
        /// Custom constructor.
        /// </summary>
        /// <param name="descriptor"></param>
        public virtual void SetDescriptor(PlayerWeaponDescriptor descriptor)
        {
            // Accuracy begins as the hip set. It switches only when a view-change message arrives.
            _accuracyHip = descriptor.accuracy_data_set_hip;
            _accuracyZoom = descriptor.accuracy_data_set_zoom;
            Accuracy = _accuracyHip;

            lid = descriptor.lid;
            float current_fire_rate = descriptor.fire_rate;
            float weapon_ref_fire_rate = (descriptor.Ref as PlayerWeaponRef).Get_fire_rate();
            // Ratio of the descriptor fire rate to the reference rate. A rate of 12 against a
            // reference of 10 gives 1.2.
            fireRateUpgradeCoeff = current_fire_rate / weapon_ref_fire_rate;

            // Icon for 3rd person view
            if (HudIcon != null)
            {
                // The previous icon is destroyed at once, so calling SetDescriptor again replaces
                // the icon and leaves no duplicate.
                UnityEngine.Object.DestroyImmediate(HudIcon);
            }
            // With no icon path, an empty object named from the descriptor id stands in, so the
            // effects below still have a parent and SetActive has a target.
            HudIcon = string.IsNullOrEmpty(descriptor.icon_hud) ? new GameObject(descriptor.id + "_hud") : Utils.LoadAndInstantiate(descriptor.icon_hud);
            #region BattleHUDEffect
            if (descriptor.WeaponRef.effectRef != null)
            {
                /// Load weapon BG color HUD effect
                if (!String.IsNullOrEmpty(descriptor.WeaponRef.effectRef.hiBGColoredPrefab))
                {
                    // The parsed weapon color replaces the RGB of every widget in the effect,
                    // including inactive ones. Each widget keeps its own alpha.
                    UnityEngine.Color weaponColor = NGUIText.ParseColor(descriptor.WeaponRef.effect_color);
                    GameObject backgroundColorHUDEffect = Utils.LoadAndInstantiate(descriptor.WeaponRef.effectRef.hiBGColoredPrefab);
                    Utils.PlaceUnder(backgroundColorHUDEffect, HudIcon.transform);
                    UIWidget[] hud_effect_wid = backgroundColorHUDEffect.GetComponentsInChildren<UIWidget>(true);
                    foreach (UIWidget wid in hud_effect_wid)
                    {
                        wid.color = new UnityEngine.Color(weaponColor.r, weaponColor.g, weaponColor.b, wid.color.a);
                    }
                }
                /// Load weapon BG Alpha HUD effect
                if (!String.IsNullOrEmpty(descriptor.WeaponRef.effectRef.hiBGPrefab))
                {
                    GameObject backgroundHUDEffect = Utils.LoadAndInstantiate(descriptor.WeaponRef.effectRef.hiBGPrefab);
                    Utils.PlaceUnder(backgroundHUDEffect, HudIcon.transform);
                }
            }
            #endregion //BattleHUDEffect
            // The icon is created hidden and stays inactive until it is turned on elsewhere.
            HudIcon.SetActive(false);

            // 1st person scope view.
            if (HudScope != null)
            {
                // The old scope's handlers are removed before the scope is destroyed, so later
                // shots do not call into a destroyed component.
                ShotOccured -= _scopeShotOccured;
                SetShooting -= _scopeSetShooting;
                UnityEngine.Object.DestroyImmediate(HudScope);
            }
            HudScope = Utils.LoadAndInstantiate(descriptor.hud_scope);

            // Zooming
            if (descriptor.zooming_fov != descriptor.zooming_fov_max && !string.IsNullOrEmpty(descriptor.prefab_slider))
            {
                var slider = Utils.LoadAndInstantiate(descriptor.prefab_slider);
                Utils.PlaceUnder(slider, HudScope.transform);
                // The local transform is reset after parenting so the slider sits exactly at the
                // scope's origin.
                slider.transform.localPosition = Vector3.zero;
                slider.transform.localRotation = Quaternion.identity;
                slider.transform.localScale = Vector3.one;
                HUDTelescopicSlider it = HudScope.GetComponentInChildren<HUDTelescopicSlider>();
                if (it != null)
                {
                    it.Init(descriptor.zooming_fov, descriptor.zooming_fov_max, descriptor.fake_zooming_fov_min_multiplier, descriptor.fake_zooming_fov_max_multiplier);
                }
            }
            // The scope is also created hidden.
            HudScope.SetActive(false);

            // Shooting scope behaviour
            ShootingScopeBehaviour scopeShooting = HudScope.GetComponent<ShootingScopeBehaviour>();
            if (scopeShooting != null)
            {
                // The start delay is the larger of the configured delay and the charge-up time.
                // Ten max charges at five per second gives 2 s. A zero charge rate gives 0 and
                // avoids dividing by zero.
                scopeShooting.Init(descriptor.fire_type, current_fire_rate, Mathf.Max(descriptor.delay_before_start_shooting,
                    descriptor.charges_per_second > 0 ? descriptor.max_charges / descriptor.charges_per_second : 0));
                // The lambdas read zoomMode when they run, not when they are subscribed. They are
                // removed with their scope when SetDescriptor is called again.
                ShotOccured += _scopeShotOccured = () => scopeShooting.ShotOccured(zoomMode);
                SetShooting += _scopeSetShooting = (isShooting) => scopeShooting.SetShooting(isShooting, zoomMode);
            }
            have_scope = descriptor.have_scope;

            // Model
            Model = gameObject;
            // The model is this object itself. It is put on the "Ally" layer and parented at the
            // origin of the player controller.
            Model.layer = LayerMask.NameToLayer("Ally");
            Model.transform.parent = GameplayController.PlayerController.transform;
            Model.transform.localPosition = Vector3.zero;
            Model.transform.localRotation = Quaternion.identity;

            // Logic
            shotInterval = Utils.GetShotInterval(current_fire_rate);
            reloadTime = descriptor.reload_time;
            dispersion = Accuracy.dispersion;
            // The second argument is true exactly when the clip size is zero.
            _ammoProvider = new AmmoDurableProvider(descriptor.clip_size, descriptor.clip_size == 0);
            bulletsPerShot = descriptor.bullets_per_shot;
            bulletsInBurst = descriptor.bullets_in_burst;
            fireType = descriptor.fire_type;
            silenced = descriptor.silenced;
            type = descriptor.type;
            crosshairWander = descriptor.crosshair_wander;

            // Every fire type other than burst fires one bullet per burst, whatever the descriptor
            // says.
            if (fireType != FireType.burst) bulletsInBurst = 1;

            _damageDelta = descriptor.damage_delta;
            _damageValue = descriptor.damage_value;
            // This acts as initial state only. ModifyDamage overwrites its damage and critical
            // fields on every hit.
            _damage = new DamageDescription(
                descriptor.damage_value,
                descriptor.human_multiplier,
                descriptor.turrets_multiplier,
                descriptor.explosives_multiplier,
                descriptor.damage_value,
                descriptor.is_stun,
                false
                );

            zoomingFov = descriptor.zooming_fov;
            projectileSpeed = descriptor.bullet_speed;
            timeBeforeReloadOnScope = descriptor.timeBeforeReloadOnScope;

            overheat_time = descriptor.overheat_time;
            cooling_time = descriptor.cooling_time;

            // Heat, overheat and the heat clock are reset so a new configuration starts cold.
            _currentHeatTime = 0.0f;
            _isOverheated = false;

            _lastUpdateTime = Time.timeSinceLevelLoad;

            _criticalHitChance = descriptor.crit_chance;
            _criticalHitDamageMultiplier = descriptor.crit_damage_multiplier;
            _criticalHitCooldown = descriptor.crit_cooldown;
            // A timer of zero means the very first hit may already roll a crit.
            _criticalHitCooldownTimer = 0;

            headshot_damage_multiplier = descriptor.headshot_damage_multiplier;

            // Find firing dummy.
            _firingDummy = FindDummyInTransform(Model.transform, FIRST_PERSON_FIRING_DUMMY_NAME);

            // Assign Silencer if applicable.
            if (silenced && !string.IsNullOrEmpty(descriptor.prefab_silencer))
            {
                AssingSilencer(descriptor.prefab_silencer);
            }
            if(descriptor.silenced)
            {
                InitSound(descriptor.silenced_shoot_sound_id);
            }
            else
            {
                InitSound(descriptor.shoot_sound_id);
            }
            InitReloadSound(descriptor.reload_sound_id);
            if (weaponAnimatedObject != null)
            {
                // Created only when an animated object was assigned in the inspector.
                _weaponAnimationPlayer = new WeaponAnimationPlayer(weaponAnimatedObject);
            }
            if (!string.IsNullOrEmpty(descriptor.WeaponRef.shot_effect_prefab))
            {
                ShotEffect = Utils.LoadAndInstantiate(descriptor.WeaponRef.shot_effect_prefab).GetComponent<WeaponShotEffect>();
            }
            if (!string.IsNullOrEmpty(descriptor.WeaponRef.Get_shell_case_sound_id()))
            {
                _shellCaseEffect = SoundManager.SoundManager.Instance.GetEffect(descriptor.WeaponRef.Get_shell_case_sound_id());
            }
            #region Scope & Model shaders
            if (descriptor.WeaponRef.effectRef != null)
            {
                var tintColor = NGUIText.ParseColor(descriptor.WeaponRef.effect_color);
                var renderers = gameObject.GetComponentsInChildren<Renderer>(true);
                List<Renderer> scopeRendererList = new List<Renderer>(), otherRendererList = new List<Renderer>();
                // Only the first material's queue tag is checked for each renderer.
                for (int i = 0; i < renderers.Length; i++)
                {
                    // Exclude any elements that have a "Transparent" shader, because we don't want to change the effect color of, for instance, HUD elements
                    if (!renderers[i].materials[0].GetTag("Queue", false).Contains("Transparent"))
                    {
                        // Split the renderers into "scope" and "other" mesh lists
                        if (renderers[i].name.ToLower().Contains("scope"))
                        {
                            scopeRendererList.Add(renderers[i]);
                        }
                        else
                        {
                            otherRendererList.Add(renderers[i]);
                        }
                    }
                }

                if (!String.IsNullOrEmpty(descriptor.WeaponRef.effectRef.scopeModelShader))
                {
                    // Handle scope meshes
                    for (int i = 0; i < scopeRendererList.Count; i++)
                    {
                        // A copy of the shared material is edited and assigned, so other objects
                        // using the same asset are not tinted.
                        var material = new Material(scopeRendererList[i].sharedMaterial);
                        material.shader = Shader.Find(descriptor.WeaponRef.effectRef.scopeModelShader);
                        material.SetColor("_EffectColor", tintColor);
                        foreach (var prop in descriptor.WeaponRef.effectRef.smShaderFloatParametersAndValues)
                        {
                            material.SetFloat(prop.Key, prop.Value);
                        }
                        scopeRendererList[i].material = material;
                    }
                }

                if (!String.IsNullOrEmpty(descriptor.WeaponRef.effectRef.modelShader))
                {
                    // Handle other meshes
                    for (int i = 0; i < otherRendererList.Count; i++)
                    {
                        // The same copy-and-assign approach as for scope meshes, using the model
                        // shader and its own float parameters.
                        var material = new Material(otherRendererList[i].sharedMaterial);
                        material.shader = Shader.Find(descriptor.WeaponRef.effectRef.modelShader);
                        material.SetColor("_EffectColor", tintColor);
                        foreach (var prop in descriptor.WeaponRef.effectRef.mShaderFloatParametersAndValues)
                        {
                            material.SetFloat(prop.Key, prop.Value);
                        }
                        otherRendererList[i].material = material;
                    }
                }
            }
            #endregion //Scope & Model shaders
            #region UpdateWeaponTransparency
            {
                // A transparency controller is added and initialised on every call.
                PlayerWeaponTransparencyController transparencyController = gameObject.AddComponent<PlayerWeaponTransparencyController>();
                transparencyController.Init();
            }
            #endregion
        }

        private void AssingSilencer(string prefabPath)
        {
            UnityEngine.Object prefab = Utils.Load(prefabPath);
            GameObject silencer = Utils.Instantiate(prefab);          

            // The silencer is parented under the silencer dummy and zeroed there, so the dummy
            // sets where it sits.
            Transform silencerDummy = FindDummyInTransform(Model.transform, SILENCER_DUMMY_NAME);
            silencer.transform.parent = silencerDummy;
            silencer.transform.localPosition = Vector3.zero;
            silencer.transform.localRotation = Quaternion.identity;
        }

        protected override void Update()
        {
            base.Update();

            // The crit cooldown and heat advance every frame after the base update.
            UpdateCriticalHitTimer();
            UpdateHeat();
        }

        protected void UpdateCriticalHitTimer()
        {
            // The timer can go slightly below zero. ModifyDamage treats any value at or below zero
            // as ready.
            if (_criticalHitCooldownTimer > 0f)
            {
                _criticalHitCooldownTimer -= Time.deltaTime;
            }
        }

        protected virtual void UpdateHeat()
        {
            // An overheat_time of zero or less turns the heat model off entirely.
            if (overheat_time <= 0.0f)
                return;

            // The delta comes from level time since the last step, not Time.deltaTime.
            float timeDelta = Time.timeSinceLevelLoad - _lastUpdateTime;

            // With overheat 3 s and cooling 6 s, 4 s of firing clamps heat at 3 and sets
            // overheated. Cooling then removes 0.5 per second, taking 6 s to clear. Cooling also
            // runs while the trigger is held, as long as the weapon is overheated.
            if ((!_isOverheated) && (_isShootingStarted))
            {
                _currentHeatTime += timeDelta;
                if (_currentHeatTime > overheat_time)
                {
                    _currentHeatTime = overheat_time;
                    _isOverheated = true;
                }
            }
            else
            {
                _currentHeatTime -= timeDelta * (overheat_time / cooling_time);
                if (_currentHeatTime < 0.0f)
                {
                    _currentHeatTime = 0.0f;
                    _isOverheated = false;
                }
            }

            _lastUpdateTime = Time.timeSinceLevelLoad;
        }

        /*WeaponBase*/
        public virtual void StopFiring()
        {
            // Do nothing for now.	
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The change is added to the current dispersion and clamped to the accuracy range. With a
        /// range of 1 to 5, 4 plus 2 gives 5.
        /// </summary>
        public void CorrectDispersion(float newDispersion)
        {
            dispersion = UnityEngine.Mathf.Clamp(dispersion + newDispersion, Accuracy.dispersion, Accuracy.maxDispersion);
        }        

        public bool IsOverheated()
        {
            return _isOverheated;
        }

        /// <summary>
        /// The scope handlers are notified first, then the flag that drives heat build-up is
        /// recorded.
        /// </summary>
        public virtual void SetShootingState(bool shooting)
        {            
            if (SetShooting != null) SetShooting(shooting);
            _isShootingStarted = shooting;
        }

        /// <summary>
        /// Uses the same condition as CheckShotAbility: ammo is left and the weapon is not
        /// overheated.
        /// </summary>
        public virtual bool CheckPossibilityForStartShot()
        {
            return _ammoProvider.AnyAmmoLeft() && !IsOverheated();
        }

        /// <summary>
        /// Shots start from the main camera, so the hit direction in Damage is measured from the
        /// camera.
        /// </summary>
        protected override Vector3 firingPosition { get { return UnityEngine.Camera.main.transform.position; } }
        protected override Vector3 visualPosition
        {
            get
            {
                // While zoomed, the visual origin is the screen point at half the width and minus
                // half the height, on the near clip plane, converted to world space.
                if (zoomMode)
                {
                    Vector3 current_position = new Vector3(UnityEngine.Screen.width * 0.5f, -UnityEngine.Screen.height * 0.5f, UnityEngine.Camera.main.nearClipPlane);
                    return UnityEngine.Camera.main.ScreenToWorldPoint(current_position);
                }
                return base.visualPosition;
            }
        }

        public override void MakeShot(Vector3 dir, float damageMultiplier)
        {
            base.MakeShot(dir, damageMultiplier);

            // The coroutine starts only if a shell case sound exists and the object is active,
            // since Unity cannot start coroutines on an inactive object.
            if (_shellCaseEffect != null && gameObject.activeSelf)
            {
                StartCoroutine(PlayShellCaseEffect(dir));
            }
        }

        IEnumerator PlayShellCaseEffect(Vector3 direction)
        {
            yield return new WaitForSeconds(_shellCaseDelay);

            // The sound plays beside and below the visual position. The sideways offset is
            // perpendicular to the shot direction, and each offset is a random 0 to 1 unit.
            _shellCaseEffect.Play(visualPosition + Vector3.Cross(Vector3.up, direction) * UnityEngine.Random.Range(0f, 1f) + Vector3.down * UnityEngine.Random.Range(0f, 1f));
        }

        protected override DamageDescription ModifyDamage(DamageDescription damageDescription, float distance)
        {
            // The shared _damage is overwritten on every hit, so crits and randomness never pile
            // up. Damage 100 over 5 bullets with delta 0.1 gives 18 to 22 per bullet.
            _damage.critical = false;
            _damage.damage = (_damageValue / bulletsPerShot);

            // Add randomness.
            float _damageRandomness = 1 + UnityEngine.Random.Range(-_damageDelta, _damageDelta);
            _damage.damage *= _damageRandomness;

            // Hits beyond 1000 units deal zero damage, yet the crit roll below still runs and can
            // start the cooldown.
            if (distance > 1000.0f) _damage.damage = 0.0f;

            // The crit chance is a percentage compared against a 0–100 roll. A chance of 25 with
            // multiplier 2 turns 18–22 into 36–44 and starts the cooldown.
            if (_criticalHitCooldownTimer <= 0.0f)
            {
                float _critChance = UnityEngine.Random.Range(0f, 100f);
                if (_critChance < _criticalHitChance)
                {
                    _damage.critical = true;
                    _damage.damage *= _criticalHitDamageMultiplier;
                    _criticalHitCooldownTimer = _criticalHitCooldown;
                }
            }
            return _damage;
        }

        protected override DamageResult Damage(Hitable hitable, float distance, Vector3 hitPoint)
        {
            // Update damage (for crits).
            _damage = ModifyDamage(_damage, distance);

            // Create projectile type damage.
            ProjectileDamageDescription damage = new ProjectileDamageDescription(
                    _damage.damage * _globalDamageMultiplier,
                    _damage.human_multiplier,
                    _damage.turrets_multiplier,
                    _damage.explosives_multiplier,
                    _damage.stun,
                    _damage.critical,
                    hitPoint - firingPosition,
                    hitPoint,
                    impactForceFactor
                );

            return hitable.destructible.ReceiveDamage(this, damage, hitable);
        }

        protected override void OccureShot()
        {
            base.OccureShot();

            // Sent after base.OccureShot with the current ammo and capacity.
            GameMessenger.Get<MessageAmmoChanged>().Send(this, ammo, ammoCapacity);

            if(_weaponAnimationPlayer != null )
            {
                // The shoot animation is played over one shot interval.
                _weaponAnimationPlayer.Play(WeaponAnimationPlayer.State.Shoot, shotInterval);
            }

            if (ShotOccured != null) ShotOccured();
        }

        public virtual void OnViewChangeFinished(ViewType viewType)
        {
            // The zoom set is applied only after the zoom transition ends. OnViewChangeStarted
            // restores the hip set as soon as a transition to any other view begins.
            if (viewType == ViewType.FirstPersonZooming)
            {
                zoomMode = true;
                ChangeAccuracySet(_accuracyZoom);
            }
        }

        public virtual void OnViewChangeStarted(ViewType viewType)
        {
            if (viewType != ViewType.FirstPersonZooming)
            {
                zoomMode = false;
                ChangeAccuracySet(_accuracyHip);
            }
        }

        private void ChangeAccuracySet(AccuracyDataSet accuracy)
        {
            Accuracy = accuracy;
            // Dispersion is reset and the change announced only when this is the owning player's
            // current weapon. Otherwise only Accuracy changes.
            if (owner != null && object.ReferenceEquals(this, (owner as PlayerUnit).weaponBehaviour.weapon))
            {
                dispersion = Accuracy.dispersion;
                GameMessenger.Get<MessageAccuracyDataSetChanged>().Send(Accuracy);
            }
        }

        protected override bool CanPlayMuzzleEffect()
        {
            // The muzzle effect is hidden while zoomed.
            return !zoomMode;
        }

        public override bool CheckShotAbility()
        {
            return _ammoProvider.AnyAmmoLeft() && !IsOverheated();
        }
    }
}
