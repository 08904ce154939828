/*
 * Serializable clan-war grid cell holding a status, a trap id, a trophy count and the defending
 * player's info. Position is set by init, which stores row and col and builds the Coord that coord
 * returns. Equality and hashing use only row and col, so two cells at the same spot compare equal
 * whatever else they hold.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class ClanWarsCellData : IEquatable<ClanWarsCellData>, ICell
    {
        [Serializable]
        public class DefenderInfo
        {
            public string playerId;
            public string nickName;
            public long power;
            public float tier;
            public long dronePower;
            public List<string> activatedTrapsList;
            public ClanMemberState.Rank rank;
            public string bodySkin;
        }

        [SerializeField]
        private int _row;

        [SerializeField]
        private int _col;

		/// <summary>
		/// Only init assigns this, so it stays null until init runs.
		/// </summary>
		public Coord coord { get; private set; }

        public CellStatus status;
		public string trapId;
        public int trophiesCount;
        public ClanWarsCellData.DefenderInfo defender = new ClanWarsCellData.DefenderInfo();

        public void init(int row, int col)
		{
            _row = row;
			_col = col;
			coord = new Coord(row, col);
		}

		public int row
		{
			get { return _row; }
		}

		public int col
		{
			get { return _col; }
		}

        /// <summary>
        /// defender starts as an empty DefenderInfo, so a new cell reports false until playerId is
        /// filled.
        /// </summary>
        public bool hasDefender
        {
            get
            {
                return defender != null && !string.IsNullOrEmpty(defender.playerId);
            }
        }

        /// <summary>
        /// Example: row 2, col 3, defender p1 and 5 trophies give (2,3), &lt;status&gt;, def:p1,
        /// trophies: 5.
        /// </summary>
        public override string ToString()
        {
            return string.Format("({0},{1}), {2}, def:{3}, trophies: {4}", row, col, status, (defender != null ? defender.playerId : string.Empty), trophiesCount);
        }

        public bool Equals(ClanWarsCellData other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            return _row == other._row && _col == other._col;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;

            return Equals((ClanWarsCellData)obj);
        }

        /// <summary>
        /// Uses the same formula as Coord; for example, (1,2) gives 397 XOR 2 = 399.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return (_row * 397) ^ _col;
            }
        }
    }
}
