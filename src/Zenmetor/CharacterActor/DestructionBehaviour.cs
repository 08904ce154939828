using Zenmetor.Actor;
using Zenmetor.Destructible;

namespace Zenmetor.CharacterActor
{
	/// <summary>
	/// What happens to an actor when it is destructed. Preload prepares heavy parts ahead of time;
	/// Init starts listening to the actor's destruction, Cleanup stops.
	/// </summary>
	public abstract class DestructionBehaviour : Zenmetor.Actor.Actor.Behaviour
	{
		DestructibleActor _destructibleActor;

		public virtual void Preload(Zenmetor.Actor.Actor actor)
		{
		}

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			// A second Init moves the listener to the new actor.
			Unsubscribe();
			base.Init(actor);

			_destructibleActor = actor as DestructibleActor;
			if (_destructibleActor != null)
				_destructibleActor.destructedEvent += Destructed;
		}

		public override void Cleanup()
		{
			Unsubscribe();
			base.Cleanup();
		}

		protected abstract void Destructed(DestructibleActor actor, IWeapon weapon, DamageDescription damage, Hitable hitable);

		void Unsubscribe()
		{
			if (_destructibleActor != null)
			{
				_destructibleActor.destructedEvent -= Destructed;
				_destructibleActor = null;
			}
		}
	}
}
