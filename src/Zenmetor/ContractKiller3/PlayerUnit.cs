/*
 * Assembles the player's character from behaviour objects and exposes them through the actor
 * interfaces it implements. Awake creates each behaviour and calls its Init with this unit, in an
 * order where later behaviours can use earlier ones; OnDestroy cleans them up in the reverse of
 * that order. One travelling behaviour serves both the traveller and placeable roles, and the
 * aiming behaviour also answers as the looking behaviour.
 */
using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.CharacterActor;
using Zenmetor.Shapes;
using Zenmetor.UnityExtension;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player's character. It is made of behaviours: animation, root motion, travelling between
	/// nodes (leaving one, running, arriving at the next), cover, crouching, aiming and the weapon in
	/// hand. The player controller drives it.
	/// </summary>
	public class PlayerUnit : Unit, IActorTraveler, IActorPlaceable, ICharacterAnimation, IActorMotion, IActorLooking,
		ICharacterCovering, IActorWeapon
	{
		const float RUN_SPEED = 5f;

		public AnimationBehaviour animationBehaviour { get; private set; }

		public IRootMotion rootMotion { get; private set; }

		public IMotionBehaviour motionBehaviour { get; private set; }

		public PlayerTravelingBehaviour travelingBehaviour { get; private set; }

		public PlayerLeaveNodeBehaviour leaveNodeBehaviour { get; private set; }

		public PlayerNodeArrivalBehaviour nodeArrivalBehaviour { get; private set; }

		public CoveringBehaviour coveringBehaviour { get; private set; }

		public PlayerCrouchingBehaviour crouchingBehaviour { get; private set; }

		public PlayerAimingBehaviour aimingBehaviour { get; private set; }

		public CharacterWeaponBehaviour weaponBehaviour { get; private set; }

		public bool IsCovering
		{
			// False before Awake has created the covering behaviour, rather than throwing.
			get { return coveringBehaviour != null && coveringBehaviour.IsCovering(); }
		}

		public float runSpeed
		{
			get { return RUN_SPEED; }
		}

		ITravelingBehaviour IActorTraveler.travelingBehaviour
		{
			get { return travelingBehaviour; }
		}

		/// <summary>
		/// The same object as the traveller role, so placing on a node and travelling share state.
		/// </summary>
		INodePlacingBehaviour IActorPlaceable.placingBehaviour
		{
			get { return travelingBehaviour; }
		}

		ILookingBehaviour IActorLooking.lookingBehaviour
		{
			get { return aimingBehaviour; }
		}

		DestructionBehaviour _destructionBehaviour;

		protected override void Awake()
		{
			// Set before base.Awake runs, so anything base.Awake reads already sees Ally.
			team = Team.Ally;
			base.Awake();

			// The order matters: each behaviour takes the ones made before it in its Init.
			animationBehaviour = new AnimationBehaviour();
			animationBehaviour.Init(this);

			motionBehaviour = new MotionBehaviour();
			var motion = new RootMotion(motionBehaviour);
			motion.Init(this);
			// Exposed only through IRootMotion, so OnDestroy has to cast back to RootMotion to
			// clean it up.
			rootMotion = motion;

			crouchingBehaviour = new PlayerCrouchingBehaviour();
			crouchingBehaviour.Init(this);

			coveringBehaviour = new CoveringBehaviour();
			coveringBehaviour.Init(this);

			leaveNodeBehaviour = new PlayerLeaveNodeBehaviour();
			nodeArrivalBehaviour = new PlayerNodeArrivalBehaviour();

			// Initialised by the player controller, once the first-person camera is there.
			weaponBehaviour = new PlayerWeaponBehaviour();

			// Leave and arrival were created earlier but are initialised only after aiming, so
			// their Init can reach it.
			aimingBehaviour = new PlayerAimingBehaviour();
			aimingBehaviour.Init(this);
			leaveNodeBehaviour.Init(this);
			nodeArrivalBehaviour.Init(this);

			// Initialised after leave and arrival, which it takes in its own Init.
			travelingBehaviour = new PlayerTravelingBehaviour();
			travelingBehaviour.Init(this);

			_destructionBehaviour = new PlayerDestructionBehaviour();
			_destructionBehaviour.Init(this);
		}

		protected override void OnDestroy()
		{
			// The reverse of Awake's Init order, so each behaviour cleans up while the behaviours
			// it took at Init still exist.
			_destructionBehaviour.Cleanup();
			travelingBehaviour.Cleanup();
			nodeArrivalBehaviour.Cleanup();
			leaveNodeBehaviour.Cleanup();
			aimingBehaviour.Cleanup();
			weaponBehaviour.Cleanup();
			coveringBehaviour.Cleanup();
			crouchingBehaviour.Cleanup();
			((RootMotion)rootMotion).Cleanup();
			animationBehaviour.Cleanup();
			base.OnDestroy();
		}
	}
}
