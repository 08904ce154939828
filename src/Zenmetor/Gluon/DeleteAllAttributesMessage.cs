namespace zenmetor.Gluon
{
	/// <summary>
	/// Deletes every attribute the server keeps for a player (Gluon.DeleteAllAttributes), which resets the
	/// player on the server.
	/// </summary>
	public class DeleteAllAttributesMessage : GluonMessage
	{
	}
}
