using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Controllers;

namespace Zenmetor.ContractKiller3.Facebook
{
	/// <summary>
	/// A dialog that shows an item the player just got and offers to share its story on Facebook; onShared tells
	/// whether it was shared (false when the player just closes the dialog).
	/// </summary>
	public abstract class NewItemShareDialog : ModalDialogContent
	{
		public GameObject ShareButton;

		private Story _story;
		private Action<bool> _onShared;

		protected void InitShare(Story story, Action<bool> onShared)
		{
			_story = story;
			_onShared = onShared;
			// Sharing is offered only when there is a story to share.
			ShareButton.SetActive(_story != null);
			Init();
		}

		public void OnShare()
		{
			Action<bool> onShared = _onShared;
			Story story = _story;
			_onShared = null;
			Destroy();
			Env.fb.ShareWithDialog(story, onShared);
		}

		public void OnClose()
		{
			Action<bool> onShared = _onShared;
			_onShared = null;
			Destroy();
			onShared.InvokeEvent(false);
		}
	}
}
