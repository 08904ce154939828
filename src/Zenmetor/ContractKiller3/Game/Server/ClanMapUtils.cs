using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server.ClanWars.Utils;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Helpers for the clan's war base: the default base map, the first placing of the defenders on
    /// the equipped map, and the bridges between the cells of one defender.
    /// </summary>
    public static class ClanMapUtils
    {
        /// <summary>
        /// Reference value naming the ClanWarFieldRef every clan owns from the start.
        /// </summary>
        public const string DEFAULT_FIELD_ID = "clan_default_base_map";

        /// <summary>
        /// Gives the inventory the default base map, and equips it when no owned map is equipped.
        /// Nothing changes when the reference names no known map.
        /// </summary>
        public static void SetDefaultField(ClanInventoryData inventory, IReference reference)
        {
            string fieldId = RefUtils.GetStringOrDefault(reference, DEFAULT_FIELD_ID, string.Empty);
            if (inventory == null || string.IsNullOrEmpty(fieldId) || reference.Find<ClanWarFieldRef>(fieldId) == null)
            {
                return;
            }

            if (inventory.CanBaseMapBeAdded(fieldId))
            {
                inventory.AddBaseMap(fieldId);
            }

            string equipped = inventory.GetEquippedBaseMap();
            if (string.IsNullOrEmpty(equipped) || !inventory.HasBaseMap(equipped))
            {
                inventory.SetEquippedBaseMap(fieldId);
            }
        }

        /// <summary>
        /// Places the members that hold no cell of the equipped map on its free defender cells, as
        /// the algorithm chooses. Cells held by players who are no longer members are freed first.
        /// The defenders setup maps the cell's coord text ("row_col") to the player id.
        /// </summary>
        public static void PreFillField(IReference reference, ClanInventoryData inventory, HashSet<ClanMemberState> members, FillMapAlgorithm fillAlgorithm)
        {
            if (inventory == null)
            {
                return;
            }
            ClanWarFieldRef fieldRef = reference.Find<ClanWarFieldRef>(inventory.GetEquippedBaseMap());
            if (fieldRef == null)
            {
                return;
            }

            Dictionary<string, string> setup = inventory.GetMapDefendersSetup();
            if (setup == null)
            {
                setup = new Dictionary<string, string>();
                inventory.SetMapDefendersSetup(setup);
            }

            var memberIds = new HashSet<string>(members.Select(m => m.player_info.playerId));
            foreach (string coord in setup.Where(kv => !memberIds.Contains(kv.Value)).Select(kv => kv.Key).ToList())
            {
                setup.Remove(coord);
            }

            HexagonalFieldWalker<ClanWarFieldCellRef> walker = fieldRef.GetWalker();
            var unassignedDefenders = new HashSet<ClanMemberState>(members.Where(m => !setup.ContainsValue(m.player_info.playerId)));
            List<Coord> unassignedCoords = GetDefenderCoords(walker).FindAll(c => !setup.ContainsKey(c.ToString()));

            Dictionary<Coord, ClanMemberState> placed = fillAlgorithm.GetDefendersSetup(walker, inventory, unassignedDefenders, unassignedCoords);
            foreach (KeyValuePair<Coord, ClanMemberState> kv in placed)
            {
                setup[kv.Key.ToString()] = kv.Value.player_info.playerId;
            }
        }

        /// <summary>
        /// The coords of the cells that take defenders (CellType.Default), row by row.
        /// </summary>
        public static List<Coord> GetDefenderCoords(HexagonalFieldWalker<ClanWarFieldCellRef> walker)
        {
            var coords = new List<Coord>();
            walker.GoThroughAll(cell =>
            {
                if (cell.type == CellType.Default)
                {
                    coords.Add(new Coord(cell.row, cell.col));
                }
                return false;
            });
            return coords;
        }

        /// <summary>
        /// Links the given cells of one defender: every cell reached from a neighbouring cell of the
        /// group gets a bridge to that neighbour, so n touching cells get n - 1 bridges. The result
        /// maps a cell to the walker's index of the neighbour its bridge leads to; the first cell of
        /// each touching group has none.
        /// </summary>
        public static Dictionary<Coord, int> CalculateBridges<T>(List<Coord> coords, HexagonalFieldWalker<T> walker) where T : ICell
        {
            var bridges = new Dictionary<Coord, int>();
            var notReached = new HashSet<Coord>(coords);
            var queue = new Queue<Coord>();

            foreach (Coord start in coords)
            {
                if (!notReached.Remove(start))
                {
                    continue;
                }
                queue.Enqueue(start);
                while (queue.Count > 0)
                {
                    Coord coord = queue.Dequeue();
                    for (int i = 0; i < HexagonalFieldWalker<T>.NeighboursCount; i++)
                    {
                        Coord neighbour = walker.GetNeighbourCoord(coord, i);
                        if (notReached.Remove(neighbour))
                        {
                            bridges[neighbour] = walker.GetNeighbourIndex(neighbour, coord);
                            queue.Enqueue(neighbour);
                        }
                    }
                }
            }
            return bridges;
        }
    }
}
