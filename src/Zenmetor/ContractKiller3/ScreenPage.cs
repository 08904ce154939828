/*
 * Base for screen pages: the page name defaults to empty, and Activate and Deactivate toggle the
 * GameObject, both overridable.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class ScreenPage: MonoBehaviour {
		public virtual string GetPageName() {
			return string.Empty;
		}
		
		public virtual void Activate() {
			gameObject.SetActive(true);
		}
		
		public virtual void Deactivate() {
			gameObject.SetActive(false);
		}
	}
}
