using System;

namespace zenmetor.Gluon
{
	/// <summary>
	/// A player of the online service: the id the server knows the player by and the nickname. Gluon.playerInfo
	/// is the local player's (empty until a log-in fills it); the server's data (clan members, pushes) carry
	/// other players'.
	/// </summary>
	[Serializable]
	public class PlayerInfo
	{
		public string playerId;
		public string nickName;

		public PlayerInfo()
		{
		}

		public PlayerInfo(string playerId, string nickName)
		{
			this.playerId = playerId;
			this.nickName = nickName;
		}
	}
}
