using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The tutorial HUD's focus overlay: it knows the HUD's elements (given in TutorialHUD.Awake)
	/// and is on only while the HUD is active.
	/// </summary>
	public class TutorialFocus : MonoBehaviour, ITutorialEntity
	{
		private TutorialElements _elements;

		public void SetElements(TutorialElements elements)
		{
			_elements = elements;
		}

		#region ITutorialEntity

		public void Activate()
		{
			gameObject.SetActive(_elements != null);
		}

		public void Deactivate()
		{
			gameObject.SetActive(false);
		}

		#endregion
	}
}
