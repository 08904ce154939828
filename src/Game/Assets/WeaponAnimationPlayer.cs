using UnityEngine;

namespace Game.Assets
{
	/// <summary>
	/// Plays the clips of a weapon's own animated parts (a bolt, a drum), stretched to last the given
	/// time.
	/// </summary>
	public class WeaponAnimationPlayer
	{
		public enum State
		{
			Idle,
			Shoot,
			Reload
		}

		readonly Animation _animation;

		public WeaponAnimationPlayer(Animation animation)
		{
			_animation = animation;
		}

		public State CurrentState { get; private set; }

		public void Play(State state, float duration)
		{
			CurrentState = state;
			string clipName = state.ToString();
			AnimationState animationState = _animation[clipName];
			if (animationState != null && animationState.length > 0f && duration > 0f)
				animationState.speed = animationState.length / duration;
			_animation.Stop();
			_animation.Play(clipName);
		}
	}
}
