/*
 * Displays a colored badge with a text and hides itself when the text is empty. Missing color
 * strings fall back to the colors the widgets had when Awake ran.
 */
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BadgeVisual : MonoBehaviour
	{
		public UIWidget Back;
		public LabelLocalization Label;

		protected UILabel _label;
		private Color _defaultBackColor;
		private Color _defaultTextColor;

		public void Refresh(string text)
		{
			Refresh( text, null, null );
		}

		public virtual void Refresh( string text, string backColor, string textColor )
		{
			if ( !string.IsNullOrEmpty( text ) )
			{
				// A null or empty color string restores the color captured in Awake, so this
				// relies on Awake having run first.
				Back.color = !string.IsNullOrEmpty( backColor ) ? NGUIText.ParseColor( backColor ) : _defaultBackColor;
				_label.color = !string.IsNullOrEmpty( textColor ) ? NGUIText.ParseColor( textColor ) : _defaultTextColor;
				Label.nonLocalizedText = text;
				gameObject.SetActive(true);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}

		protected virtual void Awake()
		{
			_defaultBackColor = Back.color;

			_label = Label.gameObject.GetComponent<UILabel>();
			_defaultTextColor = _label.color;
		}
	}
}
