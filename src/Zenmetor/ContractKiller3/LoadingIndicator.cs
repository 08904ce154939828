/*
 * Waits one frame after each enable, then marks both circle widgets as changed.
 */
using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class LoadingIndicator: UIElement 
	{
		public UIWidget topCircle;
		public UIWidget downCircle;

		private void OnEnable()
		{
			StartCoroutine(InvalidateCoro());
		}

		private IEnumerator InvalidateCoro()
		{
			yield return null;
			topCircle.MarkAsChanged();
			downCircle.MarkAsChanged();
		}
		
		
	}
}
