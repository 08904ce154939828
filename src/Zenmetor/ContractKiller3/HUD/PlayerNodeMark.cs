using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// The mark over a node the player can move to, coloured by what waits there: safe, enemies on
	/// its frontline (danger), or out of reach (blocked).
	/// </summary>
	public class PlayerNodeMark : MonoBehaviour
	{
		public enum CoverState
		{
			Safe,
			Danger,
			Blocked
		}

		public PlayerNode Node { get; private set; }

		public CoverState State { get; private set; }

		public bool IsShown { get; private set; }

		/// <summary>
		/// Puts the mark over the node and shows it.
		/// </summary>
		public void Setup(PlayerNode node)
		{
			Node = node;
			transform.position = node.transform.position;
			Show();
		}

		public void SetState(CoverState state)
		{
			State = state;
		}

		public void Show()
		{
			IsShown = true;
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			IsShown = false;
			gameObject.SetActive(false);
		}

		public void Clear()
		{
			Node = null;
			State = CoverState.Safe;
		}
	}
}
