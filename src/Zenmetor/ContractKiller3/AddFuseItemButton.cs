/*
 * Shows one fuse slot as a button: an empty placeholder when no item is given, or the item's icon
 * and stack count otherwise. Create instantiates the prefab under a parent, Init fills it and
 * stores the click callback, and OnClick forwards each click to that callback.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class AddFuseItemButton : MonoBehaviour
	{
		public GameObject EmptyBlock;

		public GameObject FilledBlock;

		public UIWidgetOverflow IconOffset;

		public StoreItemIcon Icon;

		public LabelLocalization CountLabel;

		public FuseItemData FuseItem { get; private set; }

		public static AddFuseItemButton Create( Transform parent )
		{
			var go = Utils.LoadAndInstantiate( "GUI/Common/Prefabs/AddFuseItemButton" );
			Utils.PlaceUnderAndApplyLayer( go, parent );

			return go.GetComponent<AddFuseItemButton>();
		}

		private Action _onClick;

		public void Init( FuseItemData fuseItem, Action onClick )
		{
			FuseItem = fuseItem;
			_onClick = onClick;

			// Exactly one of the two blocks is visible: the filled one for an item, the empty one
			// for null.
			FilledBlock.SetActive( fuseItem != null );
			EmptyBlock.SetActive( fuseItem == null );

			if ( fuseItem != null )
			{
				var item = Env.play.reference.Get<EntityRef>( fuseItem.id );

				var defaultIconPath = Env.play.GetFuseIconPath( item );
				var iconPackId = Env.play.GetFuseIconPack( item );
				Icon.Init( defaultIconPath, iconPackId, item, null );

				// The offset widget is fitted only when the icon produced a child object to
				// measure.
				if ( Icon.transform.childCount > 0 )
				{
					IconOffset.FindWidget( Icon.transform.GetChild( 0 ).gameObject );
					IconOffset.Overflow();
				}

				// A count of 1 or less shows no number, while a count of 3 shows "3".
				CountLabel.nonLocalizedText = fuseItem.count <= 1 ? string.Empty : fuseItem.count.ToString();
				// Reparenting under the offset widget makes the count label move with the adjusted
				// icon.
				CountLabel.transform.parent = IconOffset.transform;
			}
		}

		public void OnClick()
		{
			_onClick.InvokeEvent();
		}
	}
}
