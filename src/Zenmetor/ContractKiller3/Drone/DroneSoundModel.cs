using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Drone
{
	/// <summary>
	/// An enemy drone's audio, from the sounds of its reference: looping idle and move sounds that
	/// follow Position, a sound on waking up, one-shot shots and a death sound.
	/// </summary>
	public class DroneSoundModel : IDroneSoundModel
	{
		readonly ISoundEffectInstance _idle;
		readonly ISoundEffectInstance _move;
		readonly ISoundEffect _activate;
		readonly ISoundEffect _shoot;
		readonly ISoundEffect _death;

		public Vector3 Position { get; set; }

		public DroneSoundModel(IDroneSoundRef droneRef)
		{
			ISoundManager sounds = SoundManager.SoundManager.Instance;
			_idle = sounds.GetEffectInstance(droneRef.idle_sound_id);
			_move = sounds.GetEffectInstance(droneRef.move_sound_id);
			_activate = sounds.GetEffect(droneRef.activate_sound_id);
			_shoot = sounds.GetEffect(droneRef.shoot_sound_id);
			_death = sounds.GetEffect(droneRef.death_sound_id);
		}

		public void Activate()
		{
			_activate.Play(Position);
		}

		public void StartIdle()
		{
			_idle.Play();
		}

		public void StopIdle()
		{
			_idle.Stop();
		}

		public void StartMove()
		{
			_move.Play();
		}

		public void StopMove()
		{
			_move.Stop();
		}

		public void Shoot()
		{
			_shoot.Play(Position);
		}

		public void Die()
		{
			_death.Play(Position);
		}

		public void Update()
		{
			_idle.position = Position;
			_move.position = Position;
		}

		public void Dispose()
		{
			_idle.Stop();
			_move.Stop();
			_idle.Dispose();
			_move.Dispose();
			_activate.Dispose();
			_shoot.Dispose();
			_death.Dispose();
		}
	}
}
