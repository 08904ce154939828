using Zenmetor.AI;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The node a unit stands on and the node it is going to.
	/// </summary>
	public interface INodePlacingBehaviour
	{
		UnitNode CurrentNode { get; }

		UnitNode TargetNode { get; }

		void PlaceOnNode(UnitNode node);
	}

	public interface IActorPlaceable
	{
		INodePlacingBehaviour placingBehaviour { get; }
	}

	public interface IActorTraveler
	{
		ITravelingBehaviour travelingBehaviour { get; }
	}

	public interface IActorInRoom
	{
		RoomBehaviour roomBehaviour { get; }
	}
}
