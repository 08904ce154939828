using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The frame of one modal dialog: an object that holds the dialog's content (the prefab of a
	/// ModalDialogContent) and that the scene's ModalDialogsParent stacks, shows and hides.
	/// </summary>
	public class ModalDialog : MonoBehaviour
	{
		private const string OBJECT_NAME = "ModalDialog";

		private ModalDialogContent _content;

		public ModalDialogContent Content
		{
			get { return _content; }
		}

		/// <summary>
		/// Instantiates the content prefab at path in a new dialog and adds the dialog to the modal
		/// stack, hidden: the caller fills the content and calls its Init, which shows it. A missing
		/// prefab, or one without a ModalDialogContent, gives null.
		/// </summary>
		public static ModalDialogContent CreateFrom(string path)
		{
			GameObject contentObject = Utils.LoadAndInstantiate(path);
			if (contentObject == null)
			{
				return null;
			}

			ModalDialogContent content = contentObject.GetComponent<ModalDialogContent>();
			if (content == null)
			{
				Debug.LogWarning("ModalDialog.CreateFrom: the prefab at '" + path + "' has no ModalDialogContent");
				Destroy(contentObject);
				return null;
			}

			ModalDialog dialog = new GameObject(OBJECT_NAME).AddComponent<ModalDialog>();
			dialog._content = content;
			contentObject.PlaceUnder(dialog.transform);
			content.AttachTo(dialog);

			Singleton singleton = Singleton.Instance;
			if (singleton != null)
			{
				singleton.AddDialog(dialog);
			}
			return content;
		}

		public string GetContentName()
		{
			return _content != null ? _content.name : name;
		}
	}
}
