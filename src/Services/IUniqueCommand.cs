namespace Services
{
	/// <summary>
	/// A command of which one at a time waits in Env.netflow's queue per uniqueness domain: a newer one
	/// replaces the one not sent yet. One that is not time critical waits while a mission is played.
	/// </summary>
	public interface IUniqueCommand
	{
		object UniquenessDomain { get; set; }

		bool IsTimeCritical { get; set; }
	}
}
