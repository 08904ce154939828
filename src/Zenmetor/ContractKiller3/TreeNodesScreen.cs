/*
 * Base for screens that draw a tree of reference nodes as plates. Populate removes the old plates,
 * takes the nodes with no parents from the subclass's GetRefs, and creates one plate per node
 * reachable from them in breadth-first order. It then places and colours each plate using the
 * subclass's coordinate, earned and locked checks, and clears the selection. Clicking a plate
 * selects it, and every selection change raises SelectionChangedEvent before calling the
 * subclass's OnSelectionChanged.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public abstract partial class TreeNodesScreen : BaseScreen
	{
		public TreeNodePlate NodePlatePrefab;
		public Transform NodesParent;
		public UIScrollView ScrollView;
		private IReference _reference;
		/// <summary>
		/// Filled by CreatePlate in creation order; ClearAll, UpdatePlates, SetSelection and
		/// ForEachPlate work only on the plates listed here.
		/// </summary>
		protected List<TreeNodePlate> _plates = new List<TreeNodePlate>();

		public event Action SelectionChangedEvent;

		public void ForEachPlate(Action<TreeNodePlate> action)
		{
			foreach (TreeNodePlate p in _plates)
			{
				action(p);
			}
		}

		public virtual void OnPlateClicked(TreeNodePlate plate)
		{
			SetSelection(plate);
		}

		public virtual void OnPlatePressed(TreeNodePlate plate, bool pressed)
		{
		}

		protected virtual void Populate()
		{
			ClearAll();
			List<TreeNodeRef> rootNodeRefs = GetRootNodeRefs();
			CreatePlates(rootNodeRefs);
			UpdatePlates();
			SetSelection(null);
		}

		protected void ClearAll()
		{
			foreach (TreeNodePlate p in _plates)
			{
				DestroyPlate(p);
			}
			_plates.Clear();
		}

		/// <summary>
		/// Drops every subscriber when the object is destroyed.
		/// </summary>
		private void OnDestroy()
		{
			SelectionChangedEvent = null;
		}

		/// <summary>
		/// Walks the tree from the given nodes down through their children, level by level. A node
		/// with several parents is passed to CreatePlate once; the walk goes on below nodes that
		/// get no plate of their own.
		/// </summary>
		private void CreatePlates(List<TreeNodeRef> nodeRefs)
		{
			HashSet<TreeNodeRef> visited = new HashSet<TreeNodeRef>();
			// A node queued again through another parent is skipped by the visited set.
			Queue<TreeNodeRef> queue = new Queue<TreeNodeRef>(nodeRefs);
			while (queue.Count > 0)
			{
				TreeNodeRef nodeRef = queue.Dequeue();
				if (visited.Add(nodeRef))
				{
					CreatePlate(nodeRef);
					nodeRef.Children.ForEach(queue.Enqueue);
				}
			}
		}

		protected virtual TreeNodePlate CreatePlate(TreeNodeRef nodeRef)
		{
			TreeNodePlate plate = UnityEngine.Object.Instantiate(NodePlatePrefab) as TreeNodePlate;
			Utils.PlaceUnder(plate.gameObject, NodesParent);
			plate.Init(this, nodeRef);
			_plates.Add(plate);
			return plate;
		}

		protected virtual void DestroyPlate(TreeNodePlate plate)
		{
			UnityEngine.Object.Destroy(plate.gameObject);
		}

		protected abstract void OnSelectionChanged(TreeNodePlate selectedPlate);

		protected abstract bool IsRefEarned(string id);

		protected abstract bool IsRefLocked(string id);

		protected abstract Vector3 GetNodeCoords(TreeNodeRef nodeRef);

		protected abstract List<TreeNodeRef> GetRefs();

		/// <summary>
		/// Fetched from Env.play on first use and cached after that.
		/// </summary>
		protected IReference Reference
		{
			get
			{
				if (_reference == null)
				{
					_reference = Env.play.reference;
				}
				return _reference;
			}
		}

		/// <summary>
		/// Passing null deselects every plate.
		/// </summary>
		protected void SetSelection(TreeNodePlate selectedPlate)
		{
			foreach (TreeNodePlate p in _plates)
			{
				p.SetSelection(p == selectedPlate);
			}
			LangUtils.InvokeEvent(SelectionChangedEvent);
			OnSelectionChanged(selectedPlate);
		}

		/// <summary>
		/// The earned animation plays only for a plate going from available to earned, and the
		/// unlocked animation only for one going from locked to available. Earned takes precedence
		/// over locked when both checks hold.
		/// </summary>
		protected virtual void UpdatePlates()
		{
			foreach (TreeNodePlate p in _plates)
			{
				p.transform.localPosition = GetNodeCoords(p.Ref);
				if (IsRefEarned(p.Ref.id))
				{
					bool doEarnedAnimaion = p.State == TreeNodePlateState.AVAILABLE;
					p.SetState(TreeNodePlateState.EARNED);
					if (doEarnedAnimaion)
					{
						p.PlayEarnedAnimation();
					}
				}
				else if (IsRefLocked(p.Ref.id))
				{
					p.SetState(TreeNodePlateState.LOCKED);
				}
				else
				{
					bool doUnlockedAnimation = p.State == TreeNodePlateState.LOCKED;
					p.SetState(TreeNodePlateState.AVAILABLE);
					if (doUnlockedAnimation)
					{
						p.PlayUnlockedAnimation();
					}
				}
				// Switching the GameObject off and on makes its components receive OnDisable and
				// OnEnable after the new state is set.
				p.gameObject.SetActive(false);
				p.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Roots are the nodes with no parents.
		/// </summary>
		protected virtual List<TreeNodeRef> GetRootNodeRefs()
		{
			return GetRefs().FindAll((TreeNodeRef node) => node.Parents.Count == 0);
		}
	}
}
