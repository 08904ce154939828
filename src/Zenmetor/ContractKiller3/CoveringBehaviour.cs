using Zenmetor.CharacterActor;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player's cover: on reaching a node the player hides behind its cover and comes out when
	/// leaving it; while hidden, standing up to shoot (exposed) leaves the player visible and open to
	/// fire.
	/// </summary>
	public class CoveringBehaviour : Zenmetor.Actor.Actor.Behaviour
	{
		CrouchingBehaviour _crouching;

		public bool isHidden { get; private set; }

		public bool isExposed { get; private set; }

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			base.Init(actor);
			_crouching = (actor as PlayerUnit) != null ? (actor as PlayerUnit).crouchingBehaviour : null;
		}

		public override void Cleanup()
		{
			_crouching = null;
			base.Cleanup();
		}

		public bool IsCovering()
		{
			return isHidden && !isExposed;
		}

		public void HideInCover()
		{
			isHidden = true;
			isExposed = false;
			if (_crouching != null)
				_crouching.SetCrouching(true);
		}

		public void UnhideInCover()
		{
			isHidden = false;
			isExposed = false;
			if (_crouching != null)
				_crouching.SetCrouching(false);
		}

		/// <summary>
		/// Standing up from the cover to shoot, or going back down.
		/// </summary>
		public void SetExposed(bool exposed)
		{
			if (!isHidden || exposed == isExposed)
				return;

			isExposed = exposed;
			if (_crouching != null)
				_crouching.SetCrouching(!exposed);
		}
	}

	public interface ICharacterCovering
	{
		CoveringBehaviour coveringBehaviour { get; }
	}
}
