using System.Collections.Generic;
using UnityEngine;
using Zenmetor.CharacterActor;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A cutscene played by the objects of the level itself (units with a CutSceneObject): each
	/// object named in the settings plays its clip and may shoot at its shot time; when the settings'
	/// time is up every object ends its part and the scene fades out. It can only play while all
	/// those objects are in the scene.
	/// </summary>
	public class GlobalCutsceneSequence : FinalSequence
	{
		readonly GlobalCutsceneSettings _settings;

		GlobalCutsceneSequence(GlobalCutsceneSettings settings)
		{
			_settings = settings;
		}

		public static GlobalCutsceneSequence Create(GlobalCutsceneSettings settings)
		{
			return new GlobalCutsceneSequence(settings);
		}

		public bool IsSceneAvailaibleForPlaying()
		{
			if (_settings == null)
				return false;

			foreach (var setting in _settings.objects)
			{
				if (FindObject(setting.objectName) == null)
					return false;
			}
			return true;
		}

		protected override IEnumerable<GameAction> GetCommands()
		{
			var actors = new List<KeyValuePair<ICutSceneObject, GlobalCutsceneSettings.CutSceneObjectSetting>>();
			if (_settings != null)
			{
				foreach (var setting in _settings.objects)
				{
					ICutSceneObject obj = FindObject(setting.objectName);
					if (obj != null)
						actors.Add(new KeyValuePair<ICutSceneObject, GlobalCutsceneSettings.CutSceneObjectSetting>(obj, setting));
				}
			}

			yield return new ActionCall(() =>
			{
				foreach (var pair in actors)
				{
					pair.Key.settings = pair.Value;
					foreach (AnimationClip clip in pair.Value.animations)
						pair.Key.AddAnimation(clip);
					if (!string.IsNullOrEmpty(pair.Value.animationName))
						pair.Key.PlayAnimation(pair.Value.animationName);
				}
			});

			float elapsed = 0f;
			var shooters = actors.FindAll(p => p.Value.shotTime >= 0f);
			shooters.Sort((a, b) => a.Value.shotTime.CompareTo(b.Value.shotTime));
			foreach (var shooter in shooters)
			{
				var obj = shooter.Key;
				yield return new ActionDelayRealtimeSec(shooter.Value.shotTime - elapsed);
				elapsed = shooter.Value.shotTime;
				yield return new ActionCall(() => obj.Shot(null));
			}

			float duration = _settings != null ? _settings.duration : 0f;
			yield return new ActionDelayRealtimeSec(Mathf.Max(0f, duration - elapsed));
			yield return new ActionCall(() =>
			{
				foreach (var pair in actors)
				{
					pair.Key.ClearSounds();
					pair.Key.EndCutScene();
				}
			});
			yield return FadeAction(false, FADE_TIME);
		}

		static ICutSceneObject FindObject(string objectName)
		{
			foreach (CutSceneObject obj in Object.FindObjectsOfType<CutSceneObject>())
			{
				if (obj.name == objectName || obj.name.StartsWith(objectName + "_"))
					return obj;
			}
			return null;
		}
	}

	/// <summary>
	/// The kill shot of a sniper seen from the bullet: the camera follows the bullet to the target,
	/// the target dies as it is hit, and the scene fades out.
	/// </summary>
	public class BulletCamera : FinalSequence
	{
		public const float FLIGHT_TIME = 1.5f;
		public const float AFTER_HIT_TIME = 1f;

		Hitable _target;
		System.Action _onDeath;

		BulletCamera()
		{
		}

		public static BulletCamera Create()
		{
			return new BulletCamera();
		}

		/// <summary>
		/// The hit part of the target and what kills it.
		/// </summary>
		public void Init(Hitable target, System.Action onDeath)
		{
			_target = target;
			_onDeath = onDeath;
		}

		protected override IEnumerable<GameAction> GetCommands()
		{
			yield return new ActionDelayRealtimeSec(FLIGHT_TIME);
			yield return new ActionCall(() =>
			{
				var onDeath = _onDeath;
				_onDeath = null;
				_target = null;
				if (onDeath != null)
					onDeath();
			});
			yield return new ActionDelayRealtimeSec(AFTER_HIT_TIME);
			yield return FadeAction(false, FADE_TIME);
		}
	}
}
