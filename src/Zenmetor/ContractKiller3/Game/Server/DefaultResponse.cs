namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The reply of commands that answer nothing but their arrival.
	/// </summary>
	public class DefaultResponse : BaseResponse
	{
	}
}
