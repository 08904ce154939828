/*
 * Keeps one sound-effect instance for each player sound, looked up by enum. Init releases any
 * earlier instances, then reads each sound's path from the reference by its parameter name and
 * gets an instance from the sound manager. Play and Stop need Init to have run.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
	public class PlayerSounds
	{
		public enum Sound
		{
			Swap,
			StandUp,
			SitDown,
			ZoomIn,
			ZoomOut,
			Step,
			HitWhileBombPlanting,
			UseMedkit,
			ZoomSlide
		}

		private Dictionary<Sound, string> SoundParamNames = new Dictionary<Sound, string>
		{
			{ Sound.Swap, "swap_weapons" },
			{ Sound.StandUp, "stand_up" },
			{ Sound.SitDown, "sit_down" },
			{ Sound.ZoomIn, "zoom_in" },
			{ Sound.ZoomOut, "zoom_out" },
			{ Sound.Step, "running" },
			{ Sound.HitWhileBombPlanting, "hit_while_bomb_planting" },
			{ Sound.UseMedkit, "player_use_medkit" },
			{ Sound.ZoomSlide, "player_scope_zoom" },
		};

		private Dictionary<Sound, ISoundEffectInstance> _sounds = new Dictionary<Sound, ISoundEffectInstance>();

		public void Init()
		{
			Release();

			foreach (var keyValue in SoundParamNames)
			{
				AddSound(keyValue.Key, keyValue.Value);
			}
		}

		public void Release()
		{
			foreach (var value in _sounds.Values)
			{
				value.Dispose();
			}

			_sounds.Clear();
		}

		public void Play(Sound sound)
		{
			// Stopping first makes a sound that is still playing start again from the beginning.
			_sounds[sound].Stop();
			_sounds[sound].Play();
		}

		public void Stop(Sound sound)
		{
			// Disposes the instance, but its entry stays in the dictionary until Release or Init.
			_sounds[sound].Dispose();
		}

		private void AddSound(Sound sound, string paramName)
		{
			string soundPath = PlayerRef.GetString(Env.play.reference, paramName);
			_sounds[sound] = SoundManager.SoundManager.Instance.GetEffectInstance(soundPath);
		}
	}
}
