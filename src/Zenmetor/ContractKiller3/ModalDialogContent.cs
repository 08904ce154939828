using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Base of every modal dialog's content. A dialog is made by ModalDialog.CreateFrom, filled by
	/// its static Create, and shown by Init; Hide and Show toggle it without losing it, and Destroy
	/// removes it for good (DestroyContent is the subclasses' clean-up hook).
	/// </summary>
	public class ModalDialogContent : MonoBehaviour
	{
		private const float SCALE_ANIMATION_FROM = 0.8f;
		private const float SCALE_ANIMATION_DURATION = 0.2f;

		private ModalDialog _dialog;
		private bool _visible;
		private bool _destroyed;

		public ModalDialog Dialog
		{
			get { return _dialog; }
		}

		internal void AttachTo(ModalDialog dialog)
		{
			_dialog = dialog;
		}

		/// <summary>
		/// Called by Create once the content is filled in: shows the dialog.
		/// </summary>
		public virtual void Init()
		{
			Show();
		}

		public virtual void Show()
		{
			_visible = true;
			gameObject.SetActive(true);

			Singleton singleton = Singleton.Instance;
			if (_dialog != null && singleton != null)
			{
				singleton.ShowDialog(_dialog);
			}

			bool animated = IsScaleAnimationEnabled()
				&& Env.qualitySettings != null
				&& Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0;
			if (animated)
			{
				gameObject.AddMissingComponent<UIAnimationScaleAbsolute>()
					.Setup(SCALE_ANIMATION_FROM, 1f, 0f, SCALE_ANIMATION_DURATION, Interpolators.EasingType.CircularOut)
					.ForcePlay(ShowScaleAnimationFinished);
			}
			else
			{
				ShowScaleAnimationFinished();
			}
		}

		public virtual void Hide()
		{
			_visible = false;

			Singleton singleton = Singleton.Instance;
			if (_dialog != null && singleton != null)
			{
				singleton.HideDialog(_dialog);
			}

			gameObject.SetActive(false);
		}

		public bool IsVisible()
		{
			return _visible && !_destroyed;
		}

		/// <summary>
		/// Dialogs grow in when shown, unless they turn it off.
		/// </summary>
		public virtual bool IsScaleAnimationEnabled()
		{
			return true;
		}

		/// <summary>
		/// Called when the dialog is fully shown: after the grow animation, or at once without it.
		/// </summary>
		public virtual void ShowScaleAnimationFinished()
		{
		}

		/// <summary>
		/// Removes the dialog; a second call does nothing.
		/// </summary>
		public void Destroy()
		{
			if (_destroyed)
			{
				return;
			}
			_destroyed = true;
			_visible = false;

			DestroyContent();

			Singleton singleton = Singleton.Instance;
			if (_dialog != null && singleton != null)
			{
				singleton.RemoveDialog(_dialog);
			}

			Object.Destroy(_dialog != null ? _dialog.gameObject : gameObject);
		}

		/// <summary>
		/// Clean-up of the content before the dialog goes away.
		/// </summary>
		public virtual void DestroyContent()
		{
		}
	}
}
