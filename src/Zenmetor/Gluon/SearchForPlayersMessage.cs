using System.Collections.Generic;

namespace zenmetor.Gluon
{
	/// <summary>
	/// Looks players up by a credential such as the nickname (Gluon.SearchForPlayers).
	/// </summary>
	public class SearchForPlayersMessage : GluonMessage
	{
		public class Response
		{
			public PlayerCredentialValidationResult status;
			public string description;
			public List<PlayerInfo> players = new List<PlayerInfo>();
		}

		public Response response = new Response();

		public override void CompleteUnsent(string description)
		{
			base.CompleteUnsent(description);
			response.status = PlayerCredentialValidationResult.Error;
			response.description = description;
		}
	}
}
