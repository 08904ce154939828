/*
 * Runs an enemy AI unit. InitByRef collects one or more guard configurations, with bosses adding
 * extra minds, and keeps one weapon and one randomly chosen behaviour per configuration. Activate
 * then builds navigation, the model, the targeters, two vision checkers and a state machine around
 * the first configuration. Each frame, Update runs the vision check that matches the player's
 * movement state and refreshes the targeter. Damage, spotted objects and game messages become
 * state machine events. A non-null _stateMachine marks the unit as active, and Deactivate clears
 * everything so the unit can be activated again. InitByRef has to run before Activate.
 */
#define ASSERT

using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Destructible;
using Zenmetor.SoundManager;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.ContractKiller3.StateMachine.Events;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.CharacterActor;

namespace Zenmetor.ContractKiller3 {
[DisallowMultipleComponent]
public class BaseAIUnit: Unit, MessageShotOccured.ISubscriber, MessageUnitBorn.ISubscriber, MessageExplosionOccured.ISubscriber, MessageAllertingShout.ISubscriber, MessageFinalSequence.ISubscriber, IAIControllable, ICoroutineRunner, MessageUnitSpottedObject.ISubscriber, IActorWithName, INodePlacingBehaviour {
    public static bool ShowDebugInfo = false;
    /// <summary>
    /// Feeds the one-letter debug id set in Awake: the first unit gets 'A', the next 'B', and so
    /// on.
    /// </summary>
    private static int   _nextDebugID = 0;
    private static BaseAIUnit _whoDrawnTicketsThisFrame = null;
    /// <summary>
    /// Holds the ids of every configuration of a multi-configuration unit, joined with "; ".
    /// Appending to null starts from an empty string, and OnDestroy of such a unit resets it to
    /// null.
    /// </summary>
    private static string _debugBossConfigurations = null;

    public static string DebugBossMindsString() {
        return _debugBossConfigurations;
    }

    public Transform       Mount;
    public VisionCone      VisionConeDefault;
    public VisionCone      VisionConePlayerMoving;
    public SniperAiming    SniperAiming;

    /// <summary>
    /// Holds one weapon per entry in _configRefs, at the same index. Only the active weapon is
    /// shown.
    /// </summary>
    List<AIWeapon>         _weapon;
    LaserSight             _laserSight;

    List<AIBehaviourRef>   _settings;
    /// <summary>
    /// Index of the active configuration into _weapon and _settings. It stays -1 until the first
    /// SwitchSchizofrenia, so settings and weapon must not be read before Activate.
    /// </summary>
    int                    _schizophrenia_index;

    string                 _myDebugID = "?";
    IStateMachine          _stateMachine;

    AIVision               _visionDefault,
                           _visionPlayerMoving;

    AITargeter             _targeter;

    ISoundEffect           _hitSound;

    public CutSceneObject  cutSceneObject { get; private set; }

    List<GuardRef>          _configRefs;
    DestructionBehaviour   _destructionBehaviour;
    ShadowingBehaviour     _shadowingBehaviour;

    string                 _nameLid;

    SupportDrone.SupportDrone _drone;

    /// <summary>
    /// Precondition: unitRef must be a GuardRef, since the cast result becomes entry 0 and is read
    /// at once. Entry 0 is the base configuration and supplies health, vision cones and headshot
    /// immunity. Later entries supply only alternate weapons and behaviours.
    /// </summary>
    public override void InitByRef(DefensiveUnitRef unitRef) {
        base.InitByRef(unitRef);

        _configRefs = new List<GuardRef>();
        _configRefs.Add(unitRef as GuardRef);
        _hitSound = SoundManager.SoundManager.Instance.GetEffect(Env.play.reference.GetString("hit_enemy_sound_id"));

        if( _configRefs[0].type.Equals("Boss") ) {
            string[] refs = PrototypeGame.Mission.Ref.boss_minds;
            // Mind ids are read from index 1 on, and ids that resolve to no GuardRef are dropped.
            // For example, ids [a, b, c] with c unknown give two configurations: unitRef and b.
            for(int i = 1; i < refs.Length; ++i ) {
                GuardRef @ref = unitRef.reference.Find<GuardRef>(refs[i]);
                if( @ref != null )
                    _configRefs.Add(@ref);
            }
        }
        if (_configRefs[0].type.Equals("BossPVP")) {
            string[] bossMinds;
            if ( PrototypeGame.Mission == null || PrototypeGame.Mission.pvpBossData == null ) { // (for debug purposes)
                bossMinds = new string[] { "boss_pvp_sniper_1", "boss_pvp_assault_1" };
            } else {
                bossMinds = PrototypeGame.Mission.pvpBossData.boss_minds;
            }

            Debug.LogWarning( "PVP BOSS: " + bossMinds.Length + " minds" );
            foreach(string s in bossMinds) Debug.LogWarning( "bossMind: " + s );
            
            for(int i = 1; i < bossMinds.Length; ++i ) {
                GuardRef @ref = unitRef.reference.Find<GuardRef>(bossMinds[i]);
                if( @ref != null )
                    _configRefs.Add(@ref);
            }
        }

        if( _configRefs.Count > 1 ) {
            foreach(var guardRef in _configRefs )
                _debugBossConfigurations += guardRef.id + "; ";
        }

        // Weapons are rebuilt only when their count no longer matches the configurations, for
        // example on a first call or when the number of minds changed. Otherwise each existing
        // weapon is re-initialised in place from the configuration at its index. New weapons start
        // inactive until SwitchSchizofrenia shows one.
        if( _weapon == null || _weapon.Count != _configRefs.Count ) {
            if( _weapon != null ) {
                foreach( AIWeapon weapon in _weapon )
                    GameObject.DestroyImmediate(weapon.gameObject);
            }

            _weapon = new List<AIWeapon>();
            foreach( GuardRef guardRef in _configRefs ) {
                AIWeapon weapon = WeaponConfigurator.CreateAIWeaponInstance(guardRef);
                _weapon.Add(weapon);
                weapon.MountTo(Mount);
                weapon.owner = this;
                weapon.gameObject.SetActive(false);
            }
        }
        else {
            for( var i = 0; i < _weapon.Count; ++i ) {
                AIWeapon weapon = _weapon[i];
                AIWeaponProperties weaponProps = WeaponConfigurator.CreateAIWeaponProperties(weapon,
                        _configRefs[i]);
                weapon.Init(weaponProps);
            }
        }

        // Sets the base health. For PvP bosses, the correction below may replace it, and
        // InitMetadata scales whatever value is set.
        destructible.totalHP = _configRefs[0].health;
        destructible.Reset();

        _settings = new List<AIBehaviourRef>();
        foreach( GuardRef @ref in _configRefs ) {
            string[] variants = @ref.behaviour_list;
            // The int overload of Random.Range excludes the upper bound, so each listed variant is
            // equally likely. A new pick is made on every InitByRef.
            string selected = variants[UnityEngine.Random.Range(0, variants.Length)];
            if( @ref.type.Equals("BossPVP") ) {
                Debug.LogWarning("selected " + selected + " from " + variants.Length + " variants");
            }
            _settings.Add(@ref.reference.Get<AIBehaviourRef>(selected));
        }
        // Reset so that the next SwitchSchizofrenia does not hide a weapon through a stale index.
        _schizophrenia_index = -1;

        if( _configRefs[0].type.Equals("BossPVP") ) {
            CorrectPvPBossSettingsByPlayerStats();
            AddBossSupportDroneByPlayerStats();
        }

        var baseConfig = _configRefs[0];

        Color defColor = Color.red;
        Color pmColor = Color.blue;
        // Both debug colours are half transparent: red for the default cone and blue for the cone
        // used while the player moves.
        defColor.a = pmColor.a = 0.5f;

        VisionConeDefault.SetVisibleParameters(baseConfig.vision_cone_length, baseConfig.vision_cone_base_width,
                baseConfig.vision_cone_angle, defColor);
        VisionConePlayerMoving.SetVisibleParameters(baseConfig.vision_cone_player_moving_length,
                baseConfig.vision_cone_player_moving_base_width, baseConfig.vision_cone_player_moving_angle, pmColor);

        // Dropping the head hitable removes headshots. The cast assumes the destructible is an
        // AIDestructible.
        if( baseConfig.headshot_immune ) {
            (destructible as AIDestructible).HeadHitable = null;
        }
    }

    /// <summary>
    /// Applies to every weapon, not only the active one, so the multiplier still holds after a
    /// configuration switch.
    /// </summary>
    public override void ModifyWeaponsDamage(float multiplier) {
        foreach( var weapon in _weapon )
            weapon.SetupGlobalDamageMultiplier(multiplier);
    }

    /// <summary>
    /// Scales damage and health only when _meta is set after the base call. Each call multiplies
    /// the current values again: damage 20 with DamageFactor 1.5 becomes 30, and totalHP 100 with
    /// HealthFactor 2 becomes 200.
    /// </summary>
    public override void InitMetadata(UnitMetaData meta) {
        base.InitMetadata(meta);
        
        if (_meta == null)
            return;
            
        foreach( var weapon in _weapon )
            weapon.ModifyWeaponDamage(weapon.CurrentDamage * meta.DamageFactor);

        destructible.totalHP *= meta.HealthFactor;
        destructible.Reset();
    }
    
    public string NameLid { get { return _nameLid; } }
    
    /// <summary>
    /// Replaces the base health with the player's PvP boss health times the boss_pvp multiplier,
    /// for example 500 × 1.2 = 600. Health is left unchanged when there is no PvP boss data.
    /// </summary>
    private void CorrectPvPBossSettingsByPlayerStats() {
        if( PrototypeGame.Mission.pvpBossData != null ) {
            var boss_data = _configRefs[0].reference.Get<AIBossPVPRef>("boss_pvp");
            
            float hp = PrototypeGame.Mission.pvpBossData.health;
            destructible.totalHP = hp * boss_data.health_multiplier;
            destructible.Reset();
        }
    }
    
    /// <summary>
    /// Creates an enemy support drone only when the PvP data names a non-empty drone id, and
    /// announces it as a BossDrone. Activate later activates the drone and adds it to the room's
    /// units.
    /// </summary>
    private void AddBossSupportDroneByPlayerStats() {
        PVPBossData bossData = PrototypeGame.Mission.pvpBossData;
        if (bossData != null && bossData.drone_data != null) {
            string droneId = bossData.drone_data.Id;
            if (droneId != null && droneId.Length > 0) {
                _drone = SupportDrone.SupportDrone.Create(
                        SupportDrone.SupportDrone.Type.ENEMY_DRONE, this,
                        bossData.drone_data, bossData.drone_weapons_data
                    );
                GameMessenger.Get<UnitSpawnedMessage>().Send (UnitSpawnedMessage.Type.BossDrone, _drone);
            }
        }
    }

    public string debugID                { get { return _myDebugID; }}
    public Zenmetor.ContractKiller3.AI.Humanoid.IHumanoidModel model { get; private set; }
    public AIBehaviourRef settings       { get { return _settings[_schizophrenia_index]; } }
    public RoomNodes      nodes          { get { return roomBehaviour.CurrentRoom.Nodes; } }
    public RoomFrontlineController frontlineController { get { return roomBehaviour.CurrentRoom.FrontlineController; } }
    public ICoroutineRunner runner       { get { return this; } }
    public IStateMachineEventTriggerer messaging { get { return _stateMachine; } }
    public INavigation      navigation   { get; private set; }
    public Func<Vector3>    protagonistTargeter { get; private set; }
    public Func<Vector3>    protagonistLookAtTargeter { get; private set; }
    public Zenmetor.ContractKiller3.AI.TicketSystem ticketSystem { get { return roomBehaviour.CurrentRoom.TicketSystem; } }
    public AIWeapon weapon               { get { return _weapon[_schizophrenia_index]; }   }
    public SniperAiming sniperAiming     { get { return this.SniperAiming;                 } }

    public bool isSchizophreniaAvailable { get { return _settings.Count > 1; } }
    public bool TrySwitchingSchizophrenia() {
        if( isSchizophreniaAvailable ) {
            // Cycles through the configurations: with three, the index goes 0, 1, 2, 0.
            int newIndex = (_schizophrenia_index + 1) % _configRefs.Count;
            SwitchSchizofrenia(newIndex);
            return true;
        }

        return false;
    }

#region Unity
    /// <summary>
    /// Runs before Activate, so the damage handler checks model and _stateMachine, which exist only
    /// while the unit is active.
    /// </summary>
    protected override void Awake() {
        _myDebugID = string.Format("{0}", (char)(0x41+_nextDebugID++));
        name = name + "_" + _myDebugID;

        _destructionBehaviour = new AIUnitDestructionBehaviour();
        _shadowingBehaviour = new ShadowingBehaviour();
        _shadowingBehaviour.Init(this);

        _stateMachine = null;

        destructible.receiveDamageEvent += (dest, weapon, dmg, hble) => {
            if( model != null )
                model.Hit();
            
            if( _stateMachine != null )
                _stateMachine.TriggerEvent(BaseEvent<DamageReceived>.Instance);
        };

        cutSceneObject = GetComponent<CutSceneObject>();
        if( cutSceneObject != null ) {
            // The cut scene shoots the active weapon at a given target or straight ahead. When the
            // cut scene ends, the unit is deactivated and returned to the level's unit pool.
            cutSceneObject.Init(null, target => {
                if( target != null )
                    weapon.MakeShotToTarget(target.Value, 0.0f);
                else
                    weapon.MakeStraightShot(0.0f);
            }, () => {
                Deactivate   ();
                Zenmetor.ContractKiller3.Level.Instance.UnitsPool.ReturnUnit(this);
            });
        }

        base.Awake();

        // Preloading is deferred by one frame. Start also calls Preload, and the _preloaded flag
        // lets only whichever call comes first do the work.
        Env.coroutineStarter.StartCoroutine( PreloadCoroutine() );
    }
    
    private IEnumerator PreloadCoroutine() {
        yield return null;
        Preload();
    }
    
    private bool _preloaded = false;
    private void Preload() {
        if( _preloaded )
            return;
        
        _destructionBehaviour.Preload(this);
        _preloaded = true;
    }
    
    private void Start() {
        Preload();
        _destructionBehaviour.Init(this);
    }

    /// <summary>
    /// Hides the current weapon and ends its reload, then shows, mounts and aims the new weapon at
    /// the protagonist and re-initialises the model's grip. Bullet driving is enabled only for a
    /// guard behaviour holding an assault rifle. Requires model to be set, as Activate does before
    /// its first call with index 0.
    /// </summary>
    void SwitchSchizofrenia(int newIndex) {
        if( _schizophrenia_index >= 0 ) {
            _weapon[_schizophrenia_index].gameObject.SetActive(false);
            _weapon[_schizophrenia_index].FinishReloading();
        }

        _schizophrenia_index = newIndex;
        _weapon[_schizophrenia_index].gameObject.SetActive(true);
        _weapon[_schizophrenia_index].MountTo(Mount);
        _weapon[_schizophrenia_index].TargetDestructible = GameplayController.PlayerController.Protagonist.destructible;
        _weapon[_schizophrenia_index].FinishReloading(); // stop reloading before changing grip

        bool driveBullets = settings.behaviour_type == AIBehaviourType.guard && settings.weapon_grip == AIHumanoidWeaponGrip.AssaultRifle;
        model.ReInit(settings.weapon_grip, driveBullets);
    }

    /// <summary>
    /// Does nothing when the unit is already active. The state machine is created last, after the
    /// model, weapon, targeters and vision exist. Setting _stateMachine is also what marks the unit
    /// active for Deactivate and the message handlers.
    /// </summary>
    public override void Activate() {
        if( _stateMachine != null )
            return;

        var unitType = _configRefs[0].type.Equals("BossPVP") ? UnitSpawnedMessage.Type.Boss : UnitSpawnedMessage.Type.Enemy;
        GameMessenger.Get<UnitSpawnedMessage>().Send(unitType, this);

        base.Activate();

        destructible.Heal(destructible.maxHP);

        GameMessenger.Get<MessageShotOccured    >().Subscribe(this);
        GameMessenger.Get<MessageUnitBorn       >().Subscribe(this);
        GameMessenger.Get<MessageExplosionOccured>().Subscribe(this);
        GameMessenger.Get<MessageAllertingShout >().Subscribe(this);
        GameMessenger.Get<MessageFinalSequence  >().Subscribe(this);
        GameMessenger.Get<MessageUnitSpottedObject>().Subscribe(this);

        navigation = new Navigation(roomBehaviour.CurrentRoom.RoomToNav, roomBehaviour.CurrentRoom.NavToRoom);
        // Precondition: CurrentNode must already be set through PlaceOnNode, since the unit is
        // moved and turned to match it.
        transform.position = CurrentNode.transform.position;
        transform.forward  = CurrentNode.transform.forward;

        model = GetComponent <HumanoidModelMB>().HumanoidModel;
        SwitchSchizofrenia(0);

        // Applies a uniform scale picked between the active behaviour's minimum and maximum, for
        // example anything from 0.9 to 1.1.
        transform.localScale = UnityEngine.Random.Range(settings.model_scale_min, settings.model_scale_max) * Vector3.one;

        _targeter = new AITargeter();
        _targeter.Update(GameplayController.PlayerController.AimpointTargeter(), model.position); // update targeter right now

        // Snipers aim straight at the player's aim point. Other behaviours use the AITargeter's
        // function, or Vector3.zero once Deactivate has cleared the targeter.
        protagonistTargeter = () => {
            if( settings.behaviour_type == AIBehaviourType.sniper )
                return GameplayController.PlayerController.AimpointTargeter();

            return _targeter != null ? _targeter.targeterFunc() : Vector3.zero;
        };

        // While the player moves, the look target follows the aim target. Otherwise the unit faces
        // the player's current node, or Vector3.zero if there is none.
        protagonistLookAtTargeter = () => {
            if( GameplayController.PlayerController.IsPlayerMoving() )
                return protagonistTargeter();

            var coverNode = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode;
            return coverNode != null ? coverNode.transform.position : Vector3.zero;
        };

        // Passing this unit as the main object makes detections name it, which OnUnitSpottedObject
        // checks for.
        _visionDefault      = new AIVision(VisionConeDefault      , roomBehaviour.CurrentRoom.UnitController, this);
        _visionPlayerMoving = new AIVision(VisionConePlayerMoving , roomBehaviour.CurrentRoom.UnitController, this);

        _stateMachine = new AIUnitStateMachine(this);
        _stateMachine.Start();

        _shadowingBehaviour.OnUnitActivate();

        if( _drone != null ) {
            _drone.Activate();
            roomBehaviour.CurrentRoom.UnitController.Units.Add(_drone);
        }

        AssignName();
    }

    /// <summary>
    /// Messages about other units are ignored. A spotted player raises SpottedEnemy, a spotted
    /// corpse raises SpottedCorpse, and anything else raises nothing.
    /// </summary>
    public void OnUnitSpottedObject(UnityEngine.Object unit, GameObject obj) {
        if( unit != this )
            return;

        if( obj.GetComponent<PlayerUnit>() != null )
            _stateMachine.TriggerEvent(BaseEvent<SpottedEnemy>.Instance);
        else if( obj.GetComponent<CorpseActor>() != null )
            _stateMachine.TriggerEvent(BaseEvent<SpottedCorpse>.Instance);
    }

    /// <summary>
    /// Every weapon, the active one included, stays hidden until SwitchSchizofrenia shows one
    /// again.
    /// </summary>
    public void RemountWeapons() {
        foreach( var weapon in _weapon ) {
            weapon.MountTo(Mount);
            weapon.owner = this;
            weapon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing when the unit is not active. The state machine stops before the node is
    /// released and references are cleared. PlaceOnNode(null) frees an occupied node for other
    /// units.
    /// </summary>
    public override void Deactivate() {
        if( _stateMachine == null )
            return;

        _stateMachine.Stop();

        PlaceOnNode(null);
        _stateMachine      = null;
        navigation         = null;
        _visionDefault     = null;
        _visionPlayerMoving= null;
        _targeter          = null;
        model              = null;

        GameMessenger.UnsubscribeFromAll(this);

        if( _drone != null ) {
            _drone.Deactivate();
            _drone = null;
        }
        
        base.Deactivate();
    }

    /// <summary>
    /// Deactivates a still-active unit first. A multi-configuration unit also clears the shared
    /// boss debug string.
    /// </summary>
    protected override void OnDestroy() {
        if( _stateMachine != null )
            Deactivate();

        if( _configRefs != null && _configRefs.Count > 1 ) {
            _debugBossConfigurations = null;
        }
        
        _destructionBehaviour.Cleanup();
        base.OnDestroy();
    }

    /// <summary>
    /// Only one vision cone is checked per frame, chosen by whether the player moves. The null
    /// checks cover inactive units, whose vision objects are cleared.
    /// </summary>
    protected override void Update() {
        base.Update();

        if( GameplayController.PlayerController.IsPlayerMoving() ) {
            if( _visionPlayerMoving != null )
                _visionPlayerMoving.UpdateVision();
        }
        else {
            if( _visionDefault != null )
                _visionDefault.UpdateVision();
        }

        if( _targeter != null )
            _targeter.Update(GameplayController.PlayerController.AimpointTargeter(), model.position);
    }
#endregion
    
#region Unit
    /// <summary>
    /// Reports the remaining health as a fraction, for example 30 of 120 hp gives 0.25. It then
    /// plays the hit sound at the struck hitable or, without one, at the destructible.
    /// </summary>
    protected override void UnitRecievedDamage(Zenmetor.Destructible.Destructible destructible, IWeapon weapon,
            DamageDescription damage, Hitable hitable) {
        base.UnitRecievedDamage(destructible, weapon, damage, hitable);

        var tookDamageEvent = new TookDamage();
        tookDamageEvent.hpPortionLeft = destructible.hp / destructible.maxHP;
        _stateMachine.TriggerEvent(tookDamageEvent);

        if( hitable != null )
            _hitSound.Play(hitable.transform.position);
        else
            _hitSound.Play(destructible.transform.position);
    }

    public override void Destruct(IWeapon weapon, DamageDescription damage, Hitable hitable) {
        base.Destruct(weapon, damage, hitable);

        // The sound plays only if the base call left _isReadyToDie set.
        if( _isReadyToDie ) {
            if( hitable != null )
                _hitSound.Play(hitable.transform.position);
            else
                _hitSound.Play(destructible.transform.position);
        }
    }
#endregion

#region Node
    public UnitNode CurrentNode { get; private set; }
    public UnitNode TargetNode  { get { return CurrentNode; } }
    /// <summary>
    /// Releases the old node's occupancy before taking the new node, so passing null only frees the
    /// current node. The change event is raised in every case.
    /// </summary>
    public void PlaceOnNode(UnitNode node) {
        if( CurrentNode != null && CurrentNode is IOccupiedNode ) {
            ((IOccupiedNode)CurrentNode).IsOccupied = false;
        }
        
        CurrentNode = node;

        if( CurrentNode != null && CurrentNode is IOccupiedNode ) {
            ((IOccupiedNode)CurrentNode).IsOccupied = true;
        }
        
        RiseNodeChangeStartedEvent();
    }

    public INodePlacingBehaviour placingBehaviour                       { get { return this; } }
    #endregion

#region IDroneTarget
    /// <summary>
    /// Returs position node's forward dependent position relaively actor position
    /// </summary>
    public override Vector3 GetDroneTargetPosition () {
        // Example: node at (0,0,0), drone mount 1 above the unit, and a firing node with only Left
        // cover give (0,1,0) minus the node's right vector. With both cover sides set, the two
        // steps cancel. Without a node, the result is Vector3.zero.
        Vector3 pos = Vector3.zero;

        if( TargetNode != null ) {
            Vector3 center = TargetNode.transform.position;
            Vector3 offset = SupportDroneMountPoint.position - transform.position;
            Vector3 cover_offset = Vector3.zero;

            EnemyFiringNode firingNode = TargetNode as EnemyFiringNode;
            if( firingNode != null ) {
                if( (firingNode.CoverTypes & EnemyFiringNode.CoverType.Left) != 0 )
                    cover_offset -= firingNode.transform.right;

                if( (firingNode.CoverTypes & EnemyFiringNode.CoverType.Right) != 0 )
                    cover_offset += firingNode.transform.right;
            }

            pos = center + offset + cover_offset;
        }

        return pos;
    }

    /// <summary>
    /// Returs node's rotation if any or identity
    /// </summary>
    public override Quaternion GetDroneTargetRotation() {
        Quaternion rot = Quaternion.identity;
        
        if ( TargetNode != null ) {
            rot = TargetNode.transform.rotation;
        }

        return rot;
    }
#endregion

#region messages
    /// <summary>
    /// Shots and explosions count as loud sounds only while gameplay is active. Alerting shouts
    /// count at any time.
    /// </summary>
    public void OnShotOccured(Weapon weapon) {
        if( _stateMachine != null && GameplayController.isGameplayActive )
            _stateMachine.TriggerEvent(BaseEvent<HeardLoudSound>.Instance);
    }

    public void OnFinalSequence(MessageFinalSequence.Type messageType) {
        // do not react on lose
        if( GameplayController.ObjectiveController.Objective.Result != ObjectiveResult.Failed && messageType == MessageFinalSequence.Type.STARTED && _stateMachine != null )
            _stateMachine.TriggerEvent(BaseEvent<FinalSequenceStared>.Instance);
    }

    public void OnAlertingShout() {
        if( _stateMachine != null )
            _stateMachine.TriggerEvent(BaseEvent<HeardLoudSound>.Instance);
    }

    public void OnExplosionOccured() {
        if( _stateMachine != null && GameplayController.isGameplayActive )
            _stateMachine.TriggerEvent(BaseEvent<HeardLoudSound>.Instance);
    }

    /// <summary>
    /// Only this unit's own birth counts, and the war-state flag is passed on in the event.
    /// </summary>
    public void OnUnitBorn(Unit unit, bool isWarState) {
        if( _stateMachine != null && unit == this ) {
            var @event = new JustBorn();
            @event.warStateRequested = isWarState;

            _stateMachine.TriggerEvent(@event);
        }
    }
#endregion

    /// <summary>
    /// Bosses in PvP, challenge or clan-war duel missions take the opponent's name, and other
    /// bosses take the mission's boss name lid. Regular units take the lid of the name entry
    /// matching their enemy class. The loop does not stop at a match, so the last match wins, and
    /// with no match _nameLid keeps its earlier value.
    /// </summary>
    private void AssignName(){
        if( IsBoss ){
            if (PrototypeGame.Mission.IsPVP || PrototypeGame.Mission.IsChallenge || PrototypeGame.Mission.IsClanWarDuel) {
                _nameLid = Env.staticData.OpponentName;
            } else {
                _nameLid = PrototypeGame.Mission.Ref.lid_boss_name;
            }
        }else{
            var namesList = Env.play.reference.GetAll<EnemyClassNameRef>();
            foreach( var name in namesList ){
                if( name.enemy_class == GetConfigRef().enemyClass )
                    _nameLid = name.lid;
            }
        }
    }

    /// <summary>
    /// Precondition: the player's current node must be a PlayerNode, or the cast throws. The result
    /// is the cover position moved by 75% of its camera shifts; for example, a forward shift of 2
    /// moves it 1.5 along the node's forward axis.
    /// </summary>
    public Vector3 lastPlayerCoverPosition { get {
        PlayerNode    playerCover = (PlayerNode)GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode;
        
        return playerCover.transform.position
            +  playerCover.transform.forward * playerCover.CameraForwardShift * 0.75f
            +  playerCover.transform.right   * playerCover.CameraHorizontalShift * 0.75f;
    } }
}
}
