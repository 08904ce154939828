using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Keeps the node an actor stands on and the node it is going to; placing puts it on a node at
	/// once.
	/// </summary>
	public class NodePlacingBehaviour : Zenmetor.Actor.Actor.UpdatableBehaviour, INodePlacingBehaviour
	{
		protected UnitNode _currentNode;
		protected UnitNode _targetNode;

		public UnitNode CurrentNode
		{
			get { return _currentNode; }
		}

		public UnitNode TargetNode
		{
			get { return _targetNode; }
		}

		public virtual void PlaceOnNode(UnitNode node)
		{
			_currentNode = _targetNode = node;
			if (node != null)
				actor.transform.position = node.transform.position;
		}

		public override void Cleanup()
		{
			_currentNode = _targetNode = null;
			base.Cleanup();
		}
	}
}
