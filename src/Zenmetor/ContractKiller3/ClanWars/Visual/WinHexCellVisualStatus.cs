/*
 * Extends the attacker hex status by switching between the nonEmpty and empty views according to
 * the base rank-layer update's result.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model.ClanWars;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
    public class WinHexCellVisualStatus : AttackerHexCellVisualStatus
    {
        public LabelLocalization label;

        public GameObject nonEmpty;
        public GameObject empty;

        public override void InitCoord(Coord coords)
        {
            _coord = coords;
        }

        protected override bool UpdateRankLayer()
        {
            var res = base.UpdateRankLayer();
            nonEmpty.SetActive(res);
            empty.SetActive(!res);

            if (!res)
                cellNumberLabel = empty.GetComponentInChildren<LabelLocalization>();

            return res;
        }

    }
}
