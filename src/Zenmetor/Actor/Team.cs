namespace Zenmetor.Actor
{
	/// <summary>
	/// The side an actor fights on.
	/// </summary>
	public enum Team
	{
		Ally,
		Enemy
	}
}
