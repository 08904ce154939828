/*
 * Shows a marker over each node the player can move to from the current node, and sets each one to
 * Safe, Danger or Blocked every frame. A fixed pool of mark objects is built in Awake. When a node
 * change finishes, all marks go back to the pool and one is taken for each link of the new node.
 * The HUD state and SetMarksVisible can suspend the per-frame state updates and hide the marks.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.HUD;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class PlayerNodeMarks : MonoBehaviour, MessageHUDState.ISubscriber,
		MessagePlayerNodeChangeStarted.ISubscriber, MessagePlayerNodeChangeFinished.ISubscriber
	{
		private const string MARKS_HOLDER_NAME				= "TouchableMarks";
		private const string MARK_OBJECT_PREFAB_PATH		= "Units/Prefabs/PlayerNodeMarkAnim";
		private const string MARK_OBJECT_NAME_TEMPLATE		= "{0}_mark";
		private const int MAX_NODE_LINKS_COUNT	= 5; //создаем 5 обьектов в нодах

		private PlayerController _playerController;
		private bool _hideAllMarks;
		private bool _hideAllMarksInZoom;
		/// <summary>
		/// A pooled mark sits either here, keyed by the linked node it marks, or in _freeMarks;
		/// OnPlayerNodeChangeFinished and ClearAllMarks move marks between the two.
		/// </summary>
		private Dictionary<PlayerNode, PlayerNodeMark> _nodeMarks = new Dictionary<PlayerNode, PlayerNodeMark>();
		private List<PlayerNodeMark> _freeMarks = new List<PlayerNodeMark>();//свободные маркеры ноды

		private void Awake()
		{
			//инициализируем все возможные маркеры заранее, ограничение по количеству линков в ноде
			for (int i = 0; i < MAX_NODE_LINKS_COUNT; ++i)
			{
				PlayerNodeMark mark = LoadMark();
				mark.transform.parent = transform;
				mark.Hide();
				_freeMarks.Add(mark);
			}

			GameMessenger.Get<MessagePlayerNodeChangeStarted>().Subscribe(this);
			GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
			GameMessenger.Get<MessageHUDState>().Subscribe(this);

			// Read once here, so LateUpdate always uses the controller GameplayController held
			// when this component woke.
			_playerController = GameplayController.PlayerController;
		}

		private void Start()
		{			
			// Any positive value of the reference setting turns on hiding while zoomed; until
			// Start runs the flag stays false.
			_hideAllMarksInZoom = RefUtils.GetFloat(Env.play.reference, "hide_node_marks_in_zoom") > 0;
		}

		private void OnDestroy()
		{
			GameMessenger.Get<MessagePlayerNodeChangeStarted>().Unsubscribe(this);
			GameMessenger.Get<MessagePlayerNodeChangeFinished>().Unsubscribe(this);
			GameMessenger.Get<MessageHUDState>().Unsubscribe(this);
			_nodeMarks.Clear();
		}

		public static void Create(GameObject holder)
		{
			// Awake runs inside AddComponent, so the pooled marks are built under the container
			// before it is parented to holder.
			var container = new GameObject(MARKS_HOLDER_NAME);
			container.AddComponent<PlayerNodeMarks>();
			container.transform.parent = holder.transform;
		}

		public void LateUpdate()
		{
			if (_hideAllMarks)
				return;

			foreach (var kv in _nodeMarks)
			{
				// A node the player can't move to is Blocked; otherwise it is Danger when at least
				// one enemy stands on that node's frontline in the current room, and Safe when
				// none does.
				bool nodeIsSafe = _playerController.PlayerCanChangeNode(kv.Key);

				if (nodeIsSafe)
				{
					var frontlineNumber = kv.Key.Frontline;
					int enemiesCount = _playerController.Protagonist.roomBehaviour.CurrentRoom.FrontlineController.EnemiesCountOnFrontline(frontlineNumber);
					if (enemiesCount > 0)
						kv.Value.SetState(PlayerNodeMark.CoverState.Danger);
					else
						kv.Value.SetState(PlayerNodeMark.CoverState.Safe);
				}
				else
				{
					kv.Value.SetState(PlayerNodeMark.CoverState.Blocked);
				}
			}
		}

		public void OnPlayerNodeChangeStarted(PlayerNode targetNode)
		{
		}

		public void OnPlayerNodeChangeFinished(PlayerNode targetNode)
		{
			// Marks from the previous node return to the pool first. The pool holds five marks, so
			// a node is expected to have at most five links, and each link takes the mark at index
			// 0.
			ClearAllMarks();

			foreach (var nodeLink in targetNode.Links)
			{
				_nodeMarks[nodeLink.LinkedNode as PlayerNode] = _freeMarks[0];
				_nodeMarks[nodeLink.LinkedNode as PlayerNode].Setup(nodeLink.LinkedNode as PlayerNode);
				_freeMarks.RemoveAt(0);
			}
		}

		public void OnHUDStateChanged(HUDState state)
		{
			// Marks always hide in the final sequence, and hide in zoom only when the reference
			// setting is on. Any other state only resumes the per-frame updates and does not call
			// Show.
			if ((_hideAllMarksInZoom && state == HUDState.Zoomed)
				|| state == HUDState.FinalSequence)
			{
				_hideAllMarks = true;
				HideAllMarks();
			}
			else
			{
				_hideAllMarks = false;
			}
		}

		public void SetMarksVisible(bool visible)
		{
			if (visible)
			{
				ShowAllMarks();
				_hideAllMarks = false;
			}
			else
			{
				HideAllMarks();
				_hideAllMarks = true;
			}
		}

		private PlayerNodeMark LoadMark()
		{
			var obj = Utils.LoadAndInstantiate(MARK_OBJECT_PREFAB_PATH);
			// Every pooled mark gets the same object name.
			obj.name = string.Format(MARK_OBJECT_NAME_TEMPLATE, "PlayerNodeMark");
			var mark = obj.GetComponent<PlayerNodeMark>();
			return mark;
		}

		private void HideAllMarks()
		{
			foreach (var kv in _nodeMarks)
			{
				kv.Value.Hide();
			}
		}

		private void ShowAllMarks()
		{
			foreach (var kv in _nodeMarks)
			{
				kv.Value.Show();
			}
		}

		private void ClearAllMarks()
		{
			foreach (var kv in _nodeMarks)
			{
				_freeMarks.Add(kv.Value);
			}
			_nodeMarks.Clear();

			// Clears and hides every free mark, including those that were already free before this
			// call.
			foreach (var mark in _freeMarks)
			{
				mark.Clear();
				mark.Hide();
			}
		}
	}
}
