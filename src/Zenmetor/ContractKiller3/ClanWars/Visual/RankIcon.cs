/*
 * Sets the icon's sprite from a clan member rank, then refreshes the widget's size and anchors.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
    [RequireComponent(typeof(UISprite))]
    public class RankIcon : MonoBehaviour
    {
        private UISprite _sprite;

        public UISprite uiSprite
        {
            get
            {
                // The lazy lookup lets Init work even if it runs before Awake.
                if (_sprite == null)
                {
                    _sprite = GetComponent<UISprite>();
                }
                return _sprite;
            }
        }

        public void Init(ClanMemberState.Rank rank)
        {
            string spriteName = null;

            // Leader, member and officer each have a sprite; any other rank value leaves
            // spriteName null.
            switch (rank)
            {
                case ClanMemberState.Rank.ClanLeader:
                    spriteName = "cell_rang_icon_leader";
                    break;
                case ClanMemberState.Rank.Member:
                    spriteName = "cell_rang_icon_member";
                    break;
                case ClanMemberState.Rank.Officer:
                    spriteName = "cell_rang_icon_officer";
                    break;
            }

            uiSprite.SetSpriteAndResize(spriteName);

            // After the resize, the widget is invalidated and its anchors are reset so the new
            // size takes effect.
            uiSprite.Invalidate(true);
            uiSprite.ResetAnchors();
        }

        private void Awake()
        {
            if (_sprite == null)
            {
                _sprite = GetComponent<UISprite>();
            }
        }

    }
}
