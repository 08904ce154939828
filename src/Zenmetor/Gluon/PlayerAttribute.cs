using System;

namespace zenmetor.Gluon
{
	/// <summary>
	/// One named value that the server keeps for a player (the profile that other players see). The value is
	/// text: LZ4-compressed JSON for the game's data.
	/// </summary>
	[Serializable]
	public class PlayerAttribute
	{
		public string name;
		public string value;
	}
}
