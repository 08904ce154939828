/*
 * Plays a support drone's sounds, using ids from its reference. Idle, move and death sounds are
 * kept as effect instances; the four weapon sounds are effects played once at Position. The owner
 * writes Position every frame and calls Update, which moves whichever of idle or move was started
 * last; the death instance is placed once in Die. Effects are fetched only if a SoundManager
 * instance exists at construction; otherwise the fields stay null. Dispose stops and releases
 * every effect.
 */
using Zenmetor.SoundManager;
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Drone
{
	public class SupportDroneSoundModel : IDisposable, ISupportDroneSoundModel
	{
		private ISoundEffectInstance _idleEffectInstance;
		private ISoundEffectInstance _moveEffectInstance;
		private ISoundEffect _shootMinigunEffect;
		private ISoundEffect _shootRocketLauncherEffect;
		private ISoundEffect _shootShieldgunEffect;
		private ISoundEffect _shootHealgunEffect;
		private ISoundEffectInstance _deathSoundEffectInstance;
		/// <summary>
		/// Set by StartIdle or StartMove and not cleared by the Stop methods, so Update keeps
		/// moving the last one started. Update needs one of the Start methods to have run first.
		/// </summary>
		private ISoundEffectInstance _currentPlayingEffect;
		private string _idleSoundId = string.Empty;
		private string _moveSoundId = string.Empty;
		private string _shootMinigunSoundId = string.Empty;
		private string _shootShieldgunSoundId = string.Empty;
		private string _shootRocketLauncherSoundId = string.Empty;
		private string _shootHealgunSoundId = string.Empty;
		private string _deathSoundId = string.Empty;
		public Vector3 Position { get; set; }

		public SupportDroneSoundModel(Model.SupportDroneRef droneRef)
		{
			_idleSoundId = droneRef.idle_sound_id;
			_moveSoundId = droneRef.move_sound_id;
			_shootMinigunSoundId = droneRef.shoot_minigun_sound_id;
			_shootShieldgunSoundId = droneRef.shoot_shield_gun_sound_id;
			_shootRocketLauncherSoundId = droneRef.shoot_rocket_launcher_sound_id;
			_shootHealgunSoundId = droneRef.shoot_heal_gun_sound_id;
			_deathSoundId = droneRef.death_sound_id;
			// Without a sound manager no effects are fetched, and every later play, stop or
			// dispose call would dereference null.
			if (SoundManager.SoundManager.Instance != null)
			{
				_idleEffectInstance = SoundManager.SoundManager.Instance.GetEffectInstance(_idleSoundId);
				_moveEffectInstance = SoundManager.SoundManager.Instance.GetEffectInstance(_moveSoundId);
				_shootMinigunEffect = SoundManager.SoundManager.Instance.GetEffect(_shootMinigunSoundId);
				_shootRocketLauncherEffect = SoundManager.SoundManager.Instance.GetEffect(_shootRocketLauncherSoundId);
				_shootShieldgunEffect = SoundManager.SoundManager.Instance.GetEffect(_shootShieldgunSoundId);
				_shootHealgunEffect = SoundManager.SoundManager.Instance.GetEffect(_shootHealgunSoundId);
				_deathSoundEffectInstance = SoundManager.SoundManager.Instance.GetEffectInstance(_deathSoundId);
			}
		}

		public void StartIdle()
		{
			_currentPlayingEffect = _idleEffectInstance;
			_idleEffectInstance.Play();
		}

		public void StopIdle()
		{
			_idleEffectInstance.Stop();
		}

		public void StartMove()
		{
			_currentPlayingEffect = _moveEffectInstance;
			_moveEffectInstance.Play();
		}

		public void StopMove()
		{
			_moveEffectInstance.Stop();
		}

		public void ShootMinigun()
		{
			_shootMinigunEffect.Play(Position);
		}

		public void ShootShieldgun()
		{
			_shootShieldgunEffect.Play(Position);
		}

		public void ShootRocketLauncher()
		{
			_shootRocketLauncherEffect.Play(Position);
		}

		public void ShootHealgun()
		{
			_shootHealgunEffect.Play(Position);
		}

		public void Die()
		{
			// Positioned here because Update only moves the idle or move instance.
			_deathSoundEffectInstance.position = Position;
			_deathSoundEffectInstance.Play();
		}

		/// <summary>
		/// Running instances are stopped before everything is disposed. _currentPlayingEffect is
		/// cleared first, so Update must not run after this.
		/// </summary>
		public void Dispose()
		{
			_currentPlayingEffect = null;
			_idleEffectInstance.Stop();
			_moveEffectInstance.Stop();
			_deathSoundEffectInstance.Stop();
			_idleEffectInstance.Dispose();
			_moveEffectInstance.Dispose();
			_shootMinigunEffect.Dispose();
			_shootRocketLauncherEffect.Dispose();
			_shootShieldgunEffect.Dispose();
			_shootHealgunEffect.Dispose();
			_deathSoundEffectInstance.Dispose();
		}

		public void Update()
		{
			_currentPlayingEffect.position = Position;
		}
	}
}
