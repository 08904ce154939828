/*
 * Shows the entrance view for an entrance cell and the default view for any other cell type, so
 * exactly one of the two views is active.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
    public class MapPreviewHex : NGUIElement
    {
        public GameObject entranceView;
        public GameObject defaultView;

        public void Init(ClanWarFieldCellRef cell)
        {
            bool entrance = cell.type == CellType.Entrance;
            entranceView.SetActive(entrance);
            defaultView.SetActive(!entrance);
        }
    }
}
