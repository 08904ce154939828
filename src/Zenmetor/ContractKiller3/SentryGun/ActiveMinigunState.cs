using System;
using System.Collections;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.SentryGun
{
	/// <summary>
	/// A minigun turret in action: it keeps turning after the target and fires bursts. The barrels
	/// spin up for spinup_time, fire for shooting_duration (random between its min and max), spin down
	/// and rest for shooting_interval (random between its min and max), and so on until the state is
	/// left.
	/// </summary>
	class ActiveMinigunState : StateMachine.IStateImplementation
	{
		/// <summary>
		/// The turret re-aims this often while it fires.
		/// </summary>
		const float TRACKING_TIME = 0.2f;

		private ISentryGunModel _model;
		private ISentryGunSoundModel _soundModel;
		private StateMachine.IStateMachineEventTriggerer _eventTrigger;
		private SentryGunWeapon_Base _weapon;
		private Func<Vector3> _rotationTargeter;
		private Func<Vector3> _shootingTargeter;
		private SentryGunRef _ref;
		private ICoroutineRunner _runner;
		private bool _spinning;

		public ActiveMinigunState(ISentryGunModel model, ISentryGunSoundModel soundModel, StateMachine.IStateMachineEventTriggerer eventTrigger,
			SentryGunWeapon_Base weapon, Func<Vector3> rotationTargeter, Func<Vector3> shootingTargeter, SentryGunRef sgRef, ICoroutineRunner runner)
		{
			_model = model;
			_soundModel = soundModel;
			_eventTrigger = eventTrigger;
			_weapon = weapon;
			_rotationTargeter = rotationTargeter;
			_shootingTargeter = shootingTargeter;
			_ref = sgRef;
			_runner = runner;
		}

		public void Activate()
		{
			_runner.StartCoroutine(TrackingCoroutine());
			_runner.StartCoroutine(BurstsCoroutine());
		}

		public void Deactivate()
		{
			_runner.StopAllCoroutines();
			_model.StartIdle();
			StopSpinning();
		}

		public void OnEvent(object triggeredEvent)
		{
		}

		private IEnumerator TrackingCoroutine()
		{
			while (true)
			{
				bool turned = false;
				_model.Rotate(_rotationTargeter(), TRACKING_TIME, null, () => turned = true);
				while (!turned)
					yield return null;
			}
		}

		private IEnumerator BurstsCoroutine()
		{
			while (true)
			{
				_spinning = true;
				_soundModel.SpinUp();
				yield return new WaitForSeconds(_ref.spinup_time);

				_soundModel.StartSteadySpin();
				_model.StartShoot(_weapon.shotInterval, () => _weapon.MakeShotToTarget(_shootingTargeter(), 1f));
				yield return new WaitForSeconds(UnityEngine.Random.Range(_ref.shooting_duration_min, _ref.shooting_duration_max));

				_model.StartIdle();
				StopSpinning();
				yield return new WaitForSeconds(UnityEngine.Random.Range(_ref.shooting_interval_min, _ref.shooting_interval_max));
			}
		}

		private void StopSpinning()
		{
			if (!_spinning)
				return;

			_spinning = false;
			_soundModel.StopSteadySpin();
			_soundModel.SpinDown();
		}
	}
}
