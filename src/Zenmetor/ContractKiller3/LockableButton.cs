/*
 * Locks a button by disabling its collider and showing the Locked overlay. Without a collider,
 * SetLocked does nothing and IsLocked returns false. Awake starts the button unlocked.
 */
namespace Zenmetor.ContractKiller3
{
	using UnityEngine;

	public class LockableButton : MonoBehaviour
	{
		public GameObject Locked;

		private Collider _collider;
		private void Awake()
		{
			_collider = GetComponent<Collider>();
			SetLocked(false);
		}

		public void SetLocked(bool locked)
		{
			if(_collider != null)
			{
				_collider.enabled = !locked;
				Locked.gameObject.SetActive(locked);
			}
		}

		public bool IsLocked()
		{
			return _collider != null && !_collider.enabled;
		}
	}
}
