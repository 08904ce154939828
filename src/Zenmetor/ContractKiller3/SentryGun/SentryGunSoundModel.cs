/*
 * Plays a sentry gun's sounds where the turret stands. Activation, spin-up and spin-down are
 * one-shot effects played at the turret's position. Turning and the steady barrel spin are held
 * instances that are placed, started and later stopped by a matching call. The constructor looks
 * up every effect once, from the sound ids of the reference.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3.SentryGun
{
	/// <summary>
	/// A sentry gun's audio, from the sounds of its reference, played where the turret stands.
	/// </summary>
	public class SentryGunSoundModel : ISentryGunSoundModel
	{
		readonly Transform _turret;
		readonly ISoundEffect _activate;
		/// <summary>
		/// These are kept as instances rather than one-shot effects, so EndTurning and
		/// StopSteadySpin can stop the same sound that the start call began.
		/// </summary>
		readonly ISoundEffectInstance _rotation;
		readonly ISoundEffect _spinUp;
		readonly ISoundEffectInstance _spinLoop;
		readonly ISoundEffect _spinDown;

		public SentryGunSoundModel(SentryGunRef sentryGunRef, Transform turret)
		{
			ISoundManager sounds = SoundManager.SoundManager.Instance;
			_turret = turret;
			_activate = sounds.GetEffect(sentryGunRef.activate_sound_id);
			_rotation = sounds.GetEffectInstance(sentryGunRef.rotation_sound_id);
			_spinUp = sounds.GetEffect(sentryGunRef.spinup_start_sound_id);
			_spinLoop = sounds.GetEffectInstance(sentryGunRef.spinup_loop_sound_id);
			_spinDown = sounds.GetEffect(sentryGunRef.spinup_end_sound_id);
		}

		public void Activate()
		{
			_activate.Play(_turret.position);
		}

		public void StartTurning()
		{
			// The instance is placed before Play, so the sound starts where the turret is when the
			// turn begins.
			_rotation.position = _turret.position;
			_rotation.Play();
		}

		public void EndTurning()
		{
			_rotation.Stop();
		}

		public void SpinUp()
		{
			_spinUp.Play(_turret.position);
		}

		public void StartSteadySpin()
		{
			_spinLoop.position = _turret.position;
			_spinLoop.Play();
		}

		public void StopSteadySpin()
		{
			_spinLoop.Stop();
		}

		public void SpinDown()
		{
			_spinDown.Play(_turret.position);
		}
	}
}
