/*
 * Holds the reply to a request for players' named attributes. When the request can't be sent,
 * CompleteUnsent marks the message failed and writes Error and the description into the reply.
 */
using System.Collections.Generic;

namespace zenmetor.Gluon
{
	/// <summary>
	/// The named attributes of given players (Gluon.GetAttributesForPlayers): one entry per player found.
	/// </summary>
	public class GetAttributesForPlayersMessage : GluonMessage
	{
		public class PlayerAndAttributes
		{
			public string playerId;
			public List<PlayerAttribute> attributes = new List<PlayerAttribute>();
		}

		public class Response
		{
			public PlayerAttributeRequestResult status;
			public string description;
			public List<PlayerAndAttributes> playerAndAttributesList = new List<PlayerAndAttributes>();
		}

		public Response response = new Response();

		public override void CompleteUnsent(string description)
		{
			base.CompleteUnsent(description);
			// The reply has its own status, so callers that read response.status also see the
			// failure, not just succeeded being false.
			response.status = PlayerAttributeRequestResult.Error;
			response.description = description;
		}
	}
}
