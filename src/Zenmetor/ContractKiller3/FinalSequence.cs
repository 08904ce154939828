using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A scene played at the start or the end of a mission (the bullet camera, the win or fail
	/// cutscene...). It runs as a cutscene sequence on an object of its own and reports when it is
	/// done; onComplete gets true when it was cut short.
	/// </summary>
	public abstract class FinalSequence
	{
		public enum CompleteStatus
		{
			Complete,
			Skipped
		}

		/// <summary>
		/// What the sequence is played for; the objective looks its sequences up by it.
		/// </summary>
		public ObjectiveFinalSequenceType sequenceType;

		public event Action<bool> onComplete;

		CutsceneSequence _sequence;
		GameObject _mainObject;

		public bool isPlaying { get; private set; }

		/// <summary>
		/// The cutscene sequence with its fade and camera, made on first use.
		/// </summary>
		public CutsceneSequence GetSequence()
		{
			if (_sequence == null)
			{
				_mainObject = new GameObject(GetType().Name);
				_sequence = new CutsceneSequence(_mainObject);
			}
			return _sequence;
		}

		/// <summary>
		/// withFade starts the scene from black.
		/// </summary>
		public void StartSequence(bool withFade)
		{
			isPlaying = true;
			var commands = new List<GameAction>();
			if (withFade)
				commands.Add(FadeAction(true, FADE_TIME));
			commands.AddRange(GetCommands());
			GetSequence().StartSequence(commands.ToArray(), OnFinished);
		}

		protected const float FADE_TIME = 0.5f;

		/// <summary>
		/// The steps of the scene.
		/// </summary>
		protected abstract IEnumerable<GameAction> GetCommands();

		/// <summary>
		/// A step that fades in (true) or out and waits for the fade.
		/// </summary>
		protected GameAction FadeAction(bool fadeIn, float fadeTime)
		{
			bool faded = false;
			return new ActionSequence(
				new ActionCall(() =>
				{
					faded = false;
					GetSequence().fadeToBlack.Fade(() => faded = true, fadeIn, fadeTime);
				}),
				new ActionTrigger(() => faded));
		}

		void OnFinished(CompleteStatus status)
		{
			isPlaying = false;
			if (_mainObject != null)
			{
				UnityEngine.Object.Destroy(_mainObject);
				_mainObject = null;
			}
			_sequence = null;

			if (onComplete != null)
				onComplete(status != CompleteStatus.Complete);
		}
	}

	/// <summary>
	/// A scene of the mission's end set up by cutscene settings: it holds for the settings' time and
	/// fades out.
	/// </summary>
	public class DefaultCutsceneSequence : FinalSequence
	{
		protected readonly DefaultCutsceneSettings _settings;

		protected DefaultCutsceneSequence(DefaultCutsceneSettings settings)
		{
			_settings = settings;
		}

		protected override IEnumerable<GameAction> GetCommands()
		{
			yield return new ActionDelayRealtimeSec(_settings != null ? _settings.duration : 0f);
			yield return FadeAction(false, FADE_TIME);
		}
	}

	/// <summary>
	/// The win scene of a mission against the AI.
	/// </summary>
	public class EndSequence : DefaultCutsceneSequence
	{
		EndSequence(DefaultCutsceneSettings settings) : base(settings)
		{
		}

		public static EndSequence Create(DefaultCutsceneSettings settings)
		{
			return new EndSequence(settings);
		}
	}

	/// <summary>
	/// The scene of a lost mission (killed, or out of time).
	/// </summary>
	public class PlayerFailSequence : DefaultCutsceneSequence
	{
		PlayerFailSequence(DefaultCutsceneSettings settings) : base(settings)
		{
		}

		public static PlayerFailSequence Create(DefaultCutsceneSettings settings)
		{
			return new PlayerFailSequence(settings);
		}
	}

	/// <summary>
	/// The player picks up the intel of the room.
	/// </summary>
	public class IntelCutsceneSequence : DefaultCutsceneSequence
	{
		IntelCutsceneSequence(DefaultCutsceneSettings settings) : base(settings)
		{
		}

		public static IntelCutsceneSequence Create(DefaultCutsceneSettings settings)
		{
			return new IntelCutsceneSequence(settings);
		}
	}

	/// <summary>
	/// The bombs go off (or the player fails to plant them).
	/// </summary>
	public class BombObjectiveSequence : DefaultCutsceneSequence
	{
		BombObjectiveSequence(DefaultCutsceneSettings settings) : base(settings)
		{
		}

		public static BombObjectiveSequence Create(DefaultCutsceneSettings settings)
		{
			return new BombObjectiveSequence(settings);
		}
	}

	/// <summary>
	/// The end of a stealth mission, won or lost.
	/// </summary>
	public class StealthCutsceneSequence : DefaultCutsceneSequence
	{
		StealthCutsceneSequence(DefaultCutsceneSettings settings) : base(settings)
		{
		}

		public static StealthCutsceneSequence Create(DefaultCutsceneSettings settings)
		{
			return new StealthCutsceneSequence(settings);
		}
	}

	/// <summary>
	/// A duel won by killing the opponent in the room.
	/// </summary>
	public class PVPWinInRoomSequence : DefaultCutsceneSequence
	{
		PVPWinInRoomSequence(DefaultCutsceneSettings settings) : base(settings)
		{
		}

		public static PVPWinInRoomSequence Create(DefaultCutsceneSettings settings)
		{
			return new PVPWinInRoomSequence(settings);
		}
	}

	/// <summary>
	/// A duel won at the opponent's safe: the safe is blown open (its animation plays) before the
	/// scene ends.
	/// </summary>
	public class PVPWinSequence : DefaultCutsceneSequence
	{
		PVPSafeController _safe;

		PVPWinSequence(DefaultCutsceneSettings settings) : base(settings)
		{
		}

		public static PVPWinSequence Create(DefaultCutsceneSettings settings)
		{
			return new PVPWinSequence(settings);
		}

		public void Init(PVPSafeController safe)
		{
			_safe = safe;
		}

		protected override IEnumerable<GameAction> GetCommands()
		{
			yield return new ActionCall(() =>
			{
				if (_safe != null && _safe.animationObject != null)
					_safe.animationObject.Play();
			});
			foreach (GameAction command in base.GetCommands())
				yield return command;
		}
	}
}
