using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Dialogs root that darkens and blurs what lies under the dialogs: its Shadow is shown while any
	/// dialog is. A dialog may switch the shadow off for itself (LevelUpWithAnimatedObjectDialog).
	/// </summary>
	public class ModalDialogsParentWithBlur : ModalDialogsParent
	{
		public GameObject Shadow;

		protected override void OnDialogsChanged()
		{
			if (Shadow != null)
			{
				Shadow.SetActive(AreAny);
			}
		}
	}
}
