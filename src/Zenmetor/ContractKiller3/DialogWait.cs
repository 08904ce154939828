/*
 * Reference-counted wait dialog. DialogWait shares one modal instance and counts ShowModal calls,
 * destroying the instance only when matching HideModal calls bring the count back to zero. Each
 * call also starts or stops the platform's indeterminate progress indicator. DialogWaitClosable
 * keeps a single instance of its own, ignores repeated shows, and runs its stored callback when
 * closed.
 */
namespace Zenmetor.ContractKiller3
{
	using AJavaTools;
	using UnityEngine;

	public class DialogWait: ModalDialogContent
	{
		const string RESOURCE_PATH = "GUI/Menu/Prefabs/DialogWait";

		static DialogWait _instance = null;
		int _instanceCounter = 0;

		public static void ShowModal()
		{
			if (_instance == null)
			{
				_instance = ModalDialog.CreateFrom(RESOURCE_PATH) as DialogWait;
				_instance.Init();
			}

			UI.StartIndeterminateProgress(17);
			_instance._instanceCounter++;
		}

		public static void HideModal()
		{
			UI.StopIndeterminateProgress();

			if (null == _instance)
				return;
			_instance._instanceCounter--;
			if (_instance._instanceCounter == 0)
			{
				_instance.Destroy();
				_instance = null;
			}
		}
	}


	public class DialogWaitClosable: DialogWait
	{
		const string RESOURCE_PATH = "GUI/Menu/Prefabs/DialogWaitClosable";

		/// <summary>
		/// This static field is separate from the base class's, so the two dialogs are created and
		/// destroyed independently.
		/// </summary>
		static DialogWaitClosable _instance = null;
		System.Action _onClose;

		public static void ShowModal(System.Action onClose)
		{
			if (_instance != null)
				return;
			_instance = ModalDialog.CreateFrom(RESOURCE_PATH) as DialogWaitClosable;
			_instance.Init();
			_instance._onClose = onClose;
		}

		public new static void HideModal()
		{
			if (null == _instance)
				return;
			_instance.Destroy();
			_instance = null;
		}

		public void OnClose()
		{
			_onClose.InvokeEvent();
			HideModal();
		}
	}
}
