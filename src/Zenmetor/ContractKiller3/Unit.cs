using UnityEngine;
using System;

using Zenmetor.Destructible;

using Zenmetor.Actor;
using Zenmetor.AI;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public abstract class Unit : DestructibleActor, IActorWithLevel, IActorInRoom, ITargetable, IUnitFromConfig, IUnit
    {
        public Transform SupportDroneMountPoint;

        MessageUnitHealthChanged _messageUnitHealthChanged;
        MessageUnitDamaged _messageUnitDamaged;

        protected bool _isReadyToDie = false;
        public event Action NodeChangeStartedEvent;

        RoomBehaviour _roomBehaviour = null;
        public RoomBehaviour roomBehaviour {
            get {
                return _roomBehaviour;
            }
        }

        protected UnitMetaData _meta;

        [SerializeField]
        TargetableBehaviour _targetableBehaviour;
        public TargetableBehaviour targetableBehaviour {
            get {
                return _targetableBehaviour;
            }
        }

        public virtual bool IsCountedForFrontlinePopulation {
            get {
                return true;
            }
        }

        DefensiveUnitRef _unitRef;

        public virtual bool IsHuman {
            get {
                return true;
            }
        }

        public virtual bool IsAcceptingStickyGrenade {
            get {
                return true;
            }
        }

        public bool IsBoss {
            get {
                return _unitRef != null && _unitRef.type != null && (_unitRef.type.Equals("Boss") || _unitRef.type.Equals("BossPVP"));
            }
        }

        #region Actor overrides
        public virtual Vector3 GetDroneTargetPosition () {
            return transform.position;
        }

        public virtual Quaternion GetDroneTargetRotation () {
            return transform.rotation;
        }

        public void RiseNodeChangeStartedEvent () {
            if (NodeChangeStartedEvent != null) {
                NodeChangeStartedEvent();
            }
        }

        public override Vector3 aimPoint
        {
            get
            {
                return _targetableBehaviour.AimPointTransform.position;
            }
        }
        #endregion Actor overrides

        #region Actor implementation

        protected override void Awake()
        {
            base.Awake();

            _messageUnitHealthChanged = GameMessenger.Get<MessageUnitHealthChanged>();
            _messageUnitDamaged = GameMessenger.Get<MessageUnitDamaged>();

            _roomBehaviour = new RoomBehaviour();
            _roomBehaviour.Init(this);
            _targetableBehaviour.Init(this);
        }

        public override void Activate()
        {
            base.Activate();
            destructible.receiveDamageEvent += UnitRecievedDamage;
        }

        public override void Deactivate()
        {
            destructible.receiveDamageEvent -= UnitRecievedDamage;
            base.Deactivate();
        }

        protected virtual void OnDestroy()
        {
            _roomBehaviour.Cleanup();
            _roomBehaviour = null;
            _targetableBehaviour.Cleanup();
            NodeChangeStartedEvent = null;
        }
        #endregion Actor implementation

        #region IUnit implementation
        public virtual void InitByRef (DefensiveUnitRef unitRef) {
            _unitRef = unitRef;
            _meta = null;
        }

        public virtual void InitMetadata(UnitMetaData meta) {
            _meta = meta;
        }
        public DefensiveUnitRef GetConfigRef () {
            return _unitRef;
        }

        public virtual void ModifyWeaponsDamage(float multiplier) {
        }

        public virtual int Level {
            get {
                if (_meta != null && _meta.Level > 0)
                    return _meta.Level;
#if UNITY_EDITOR
                if (GetConfigRef() == null) { return 0; }
#endif
                return GetConfigRef().level;
            }
        }
        #endregion IUnit implementation

        protected virtual void UnitRecievedDamage (Destructible.Destructible destructible, IWeapon weapon, DamageDescription damage, Hitable hitable) {
            _messageUnitHealthChanged.Send(this);
            _messageUnitDamaged.Send(this, weapon, damage, hitable);
        }

        public override void ReadyToDestruct(IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            _isReadyToDie = true;
            GameMessenger.Get<MessageUnitReadyToDie>().Send(this, weapon, damage, hitable);
            ProcessAchievement(weapon, hitable);
        }

        public override void Destruct(IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            if (!_isReadyToDie) {
                return;
            }

            base.Destruct (weapon, damage, hitable);
        }

        private void ProcessAchievement(IWeapon weapon, Hitable hitable)
        {
            if (hitable == null) {
                return;
            } else if (!(hitable.destructible is AIDestructible)) {
                return;
            }

            if (!(weapon is PlayerWeapon)) {
                return;
            } else if ((hitable.destructible as AIDestructible).HeadHitable != hitable) {
                return;
            }

            Env.achievements.Process(AchievementType.KillWithHeadshot);
        }
    }
}
