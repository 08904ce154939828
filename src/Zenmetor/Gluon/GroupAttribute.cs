using System;

namespace zenmetor.Gluon
{
	/// <summary>
	/// One named value that the server keeps for a group of players (a clan); the same shape as PlayerAttribute.
	/// </summary>
	[Serializable]
	public class GroupAttribute
	{
		public string name;
		public string value;
	}
}
