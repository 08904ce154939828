/*
 * Ties a drone to the shared machine-unit lifecycle. InitByRef reads the DroneRef, sets up the
 * weapon and makes a fresh sound model, and it must run before Activate, whose CreateStateMachine
 * reads the drone type. Each frame, Update moves the looping sounds to the drone's position.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3.Drone
{
	/// <summary>
	/// An enemy drone of a room: its body (Model) flies between the room's drone nodes and its weapon
	/// fights by the machine of its drone type (minigun, rocket or kamikaze).
	/// </summary>
	public class EnemyDrone : EnemyMachineUnit, IDroneAIControllable
	{
		public DroneModel Model;
		public IDroneWeapon Weapon;

		DroneRef _droneRef;
		DroneSoundModel _soundModel;

		public IDroneModel model { get { return Model; } }

		public IDroneSoundModel soundModel { get { return _soundModel; } }

		public IDroneWeapon weapon { get { return Weapon; } }

		public DroneRef droneRef { get { return _droneRef; } }

		public override void InitByRef(DefensiveUnitRef unitRef)
		{
			base.InitByRef(unitRef);
			// The cast throws when the reference is not a DroneRef.
			_droneRef = (DroneRef)unitRef;
			Weapon.Init(_droneRef);
			Weapon.owner = this;
			// A second InitByRef first disposes the old sound model, so its looping idle and move
			// sounds stop.
			if (_soundModel != null)
				_soundModel.Dispose();
			_soundModel = new DroneSoundModel(_droneRef);
		}

		protected override IStateMachine CreateStateMachine()
		{
			switch (_droneRef.drone_type)
			{
				case DroneType.drone_rocket:
					return new DroneStateMachine_RocketType(this);
				case DroneType.drone_kamikaze:
					return new DroneStateMachine_KamikazeType(this);
				// Any drone type other than rocket or kamikaze gets the minigun machine.
				default:
					return new DroneStateMachine_MinigunType(this);
			}
		}

		protected override object AlertedEvent { get { return BaseEvent<DroneEvents.Alerted>.Instance; } }

		protected override object KilledEvent { get { return BaseEvent<DroneEvents.Killed>.Instance; } }

		protected override object FinalSequenceEvent { get { return BaseEvent<DroneEvents.FinalSequenceState>.Instance; } }

		protected override void Update()
		{
			base.Update();
			// Update can run before InitByRef has made the sound model.
			if (_soundModel != null)
			{
				_soundModel.Position = transform.position;
				_soundModel.Update();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (_soundModel != null)
				_soundModel.Dispose();
		}
	}
}
