/*
 * Fills a trap-edit hex overlay with an optional player name and the cell's readable name. Awake
 * calls Init with nulls, so the overlay starts with the name and its background hidden.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
    public class TrapsEditHexLayer : MonoBehaviour
    {
        public UISprite border;
        public UISprite nameBG;
        public LabelLocalization name;

        public LabelLocalization cellName;


        private void Awake()
        {
            Init(null, null, null);
        }

        public void Init(TrapRef trap, string playerName, Coord coord)
        {
            bool haveNameBG = !string.IsNullOrEmpty(playerName);

            nameBG.gameObject.SetActive(haveNameBG);
            // The name background takes the border's current color.
            nameBG.color = border.color;

            name.gameObject.SetActive(haveNameBG);
            name.nonLocalizedText = playerName;

            cellName.nonLocalizedText = CellGuiUtils.ToReadableName(coord);
        }
    }
}
