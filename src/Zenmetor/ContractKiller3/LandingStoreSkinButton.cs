/*
 * Switches a store button between its limited-time-offer and regular versions. While an offer is
 * active, the anchoring widget shrinks to a height of 2; otherwise it gets back the height read in
 * Awake. SetLocked applies to both versions, but IsLocked reads only the active-offer one.
 */
namespace Zenmetor.ContractKiller3
{
	using UnityEngine;

	public class LandingStoreSkinButton : MonoBehaviour
	{
		public GameObject ActiveLTOState;
		public GameObject InactiveLTOState;
		public UIWidget AnchoringWidget;

		private int _originalImageSize;
		private LockableButton _activeLTOButton;
		private LockableButton _inactiveLTOButton;

		void Awake()
		{
			_originalImageSize = AnchoringWidget.height;
			_activeLTOButton = ActiveLTOState.GetComponent<LockableButton>();
			_inactiveLTOButton = InactiveLTOState.GetComponent<LockableButton>();
		}

		public void UpdateState(bool isLTOActive)
		{
			ActiveLTOState.SetActive(isLTOActive);
			InactiveLTOState.SetActive(!isLTOActive);
			AnchoringWidget.height = isLTOActive ? 2 : _originalImageSize;
		}

		public void SetLocked(bool locked)
		{
			_activeLTOButton.SetLocked(locked);
			_inactiveLTOButton.SetLocked(locked);
		}

		public bool IsLocked()
		{
			return _activeLTOButton != null && _activeLTOButton.IsLocked();
		}
	}
}
