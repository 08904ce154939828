namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The request of a command: a subclass names the command and holds its parameters in a field
	/// named "parameters" (sent as the request's "data").
	/// </summary>
	public abstract class CmdRequest
	{
		public abstract string command { get; }
	}
}
