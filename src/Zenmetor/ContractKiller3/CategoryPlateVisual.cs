/*
 * Visual side of a category tile: its label, badge and click forwarding, plus a staggered appear
 * animation that switches the icon to the highlight material when the animation ends.
 */
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CategoryPlateVisual : MonoBehaviour
	{
		public LabelLocalization Name;
		public UITextureCustom Icon;
		public BadgeVisual Badge;
		public Material AtlasWithHighlight;

		private System.Action _onClick;
		private string _lid;

		private UIAnimationList _appearAnimations = new UIAnimationList( 32 );

		public void Init( System.Action onClick, string lid )
		{
			_onClick = onClick;
			_lid = lid;

			Name.nonLocalizedText = Zenmetor.Localization.Strings.GetString( _lid );
		}

		public void PlayAppearAnimation()
		{
			_appearAnimations.ForcePlay();

			// The highlight material is applied only after the longest appear animation finishes.
			_appearAnimations.GetLongest().onFinish = () => 
			{
				Icon.overrideMaterial = AtlasWithHighlight;
				GetComponent<UIPanel>().Refresh();
			};
		}

		public void OnClick()
		{
			_onClick.InvokeEvent();
		}

		void Awake()
		{
			_appearAnimations.PopulateFrom( gameObject, true, a => a.id == "appear" );

			// Tiles further toward the bottom-left wait longer. An x+y of 0 gives (1 - 0.5) * 0.35
			// = 0.175, -1000 or less gives 0.35, and 1000 or more gives 0.
			float delay = (1 - Mathf.InverseLerp( -1000, 1000, transform.localPosition.x + transform.localPosition.y ) ) * 0.35f;
			delay = Mathf.Max( delay, 0 );

			_appearAnimations.ForEach( a => 
				{
					a.delayAfterStart += delay;
					a.skipFramesAfterStart = 2;
				} );

			// Speeds up the animations, so a duration of 0.8 becomes 0.5.
			_appearAnimations.ForEach( a => a.duration /= 1.6f );
		}

		public void RefreshBadge( string lidBadge, string badgeColor = null, string textColor = null )
		{
			Badge.Refresh( Zenmetor.Localization.Strings.GetString( lidBadge ), badgeColor, textColor );
		}
	}
}
