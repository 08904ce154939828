/*
 * Modal that waits for DLC packs to download. Create runs the completion action at once and
 * returns null when nothing needs downloading. Otherwise it starts the download manager with
 * OnStateChanged as its callback. Each state change checks the packs again: it either runs the
 * completion action and closes the dialog, or sets the manager up again with the same arguments.
 */
namespace Zenmetor.ContractKiller3
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public class GirlDownloadPacksDialog: ModalDialogContent
	{
		const string RESOURCE_PATH = "GUI/Common/Prefabs/GirlDownloadPacksDialog";
		public DLCDownloadManager DownloadManager;

		bool _needUnloadAfterLoad;
		Action _onDownloadCompleted;
		IEnumerable<string> _packs;

		public static GirlDownloadPacksDialog Create(IEnumerable<string> packs, bool needUnloadAfterLoad, Action actionOnDownloadCompleted)
		{
			if (!Env.play.IsDLCNeedDownloadPacks(packs))
			{
				actionOnDownloadCompleted.InvokeEvent();
				return null;
			}

			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as GirlDownloadPacksDialog;
			dialog._packs = packs;
			dialog._onDownloadCompleted = actionOnDownloadCompleted;
			dialog._needUnloadAfterLoad = needUnloadAfterLoad;

			dialog.DownloadManager.Init(dialog.OnStateChanged, needUnloadAfterLoad, packs.ToArray());
			dialog.Init();

			return dialog;
		}

		public void OnStateChanged()
		{
			if (this.gameObject == null)
			{
				return;
			}

            if (!Env.play.IsDLCNeedDownloadPacks(_packs))
			{
				_onDownloadCompleted.InvokeEvent();
				Destroy();
			}
			else
				DownloadManager.Init(OnStateChanged, _needUnloadAfterLoad, _packs.ToArray());
		}
	}
}
