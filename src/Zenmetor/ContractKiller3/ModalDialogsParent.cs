using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The scene's root of the modal dialogs: dialogs added here are placed under it, in its layer,
	/// and stacked in the order they are shown, each one drawn above the ones before it.
	/// </summary>
	public class ModalDialogsParent : MonoBehaviour
	{
		/// <summary>
		/// NGUI depth between two stacked dialogs, more than one dialog's own panels use.
		/// </summary>
		private const int DEPTH_STEP = 100;

		private readonly List<ModalDialog> _dialogs = new List<ModalDialog>();
		private readonly List<ModalDialog> _shown = new List<ModalDialog>();
		private readonly Dictionary<ModalDialog, int> _depthOffsets = new Dictionary<ModalDialog, int>();

		/// <summary>
		/// True while any dialog is shown.
		/// </summary>
		public bool AreAny
		{
			get
			{
				_shown.RemoveAll(d => d == null);
				return _shown.Count > 0;
			}
		}

		public void Add(ModalDialog dialog)
		{
			if (dialog == null || _dialogs.Contains(dialog))
			{
				return;
			}

			_dialogs.Add(dialog);
			dialog.gameObject.PlaceUnderAndApplyLayer(transform);
		}

		/// <summary>
		/// Shows the dialog on top of every other shown dialog.
		/// </summary>
		public void Show(ModalDialog dialog)
		{
			if (dialog == null)
			{
				return;
			}

			Add(dialog);
			_shown.RemoveAll(d => d == null || d == dialog);
			_shown.Add(dialog);

			// Renumbered from the bottom: a dialog shown again comes above the ones shown since.
			for (int i = 0; i < _shown.Count; i++)
			{
				SetDepthOffset(_shown[i], (i + 1) * DEPTH_STEP);
			}
			dialog.gameObject.SetActive(true);
			OnDialogsChanged();
		}

		public void Hide(ModalDialog dialog)
		{
			if (dialog == null)
			{
				return;
			}

			_shown.Remove(dialog);
			dialog.gameObject.SetActive(false);
			OnDialogsChanged();
		}

		public void Remove(ModalDialog dialog)
		{
			_dialogs.Remove(dialog);
			_shown.Remove(dialog);
			_depthOffsets.Remove(dialog);
			OnDialogsChanged();
		}

		/// <summary>
		/// Called whenever the set of shown dialogs changes.
		/// </summary>
		protected virtual void OnDialogsChanged()
		{
		}

		private void SetDepthOffset(ModalDialog dialog, int offset)
		{
			int current;
			_depthOffsets.TryGetValue(dialog, out current);
			if (current != offset)
			{
				NGUITools.AdjustDepth(dialog.gameObject, offset - current);
				_depthOffsets[dialog] = offset;
			}
		}
	}
}
