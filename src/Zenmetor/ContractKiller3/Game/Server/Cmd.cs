using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
	//----------------------------------------------------------
	//	Request, as sent
	//----------------------------------------------------------
	//	{"clientTime": "2015-04-01T07:32:30Z", "userID": "XPhbDreUFf8b", "command": "startMission", "data": {"missionID": "example_mission2"}}
	//----------------------------------------------------------
	//	data: the command's Request.Parameters
	//----------------------------------------------------------
	//	Response: the command's Response, as JSON; every reply may carry "pendingRewards".

	/// <summary>
	/// A command to the game server. A subclass builds its request in its constructor (BuildRequest),
	/// tells how the exchange goes (GetFlow), decodes the reply (BuildResponse) and hands it to its
	/// listener (HandleResponse). A Directive command tells the server about a change the client has
	/// already made, so it also has a default reply (HandleDefaultResponse), used where no reply of the
	/// server is: in the offline build, and when the auto resolver gives up on a lost reply.
	/// Env.cgs creates the commands and Env.netflow carries them; in the offline build
	/// (EnvFlags.UsesOfflineProxy) the offline proxy answers them instead of the server.
	/// </summary>
	public abstract class Cmd
	{
		/// <summary>
		/// The base of every command's parameters: the "data" of the request.
		/// </summary>
		public class Parameters
		{
		}

		public CmdState state { get; internal set; }

		/// <summary>
		/// The request as built by the constructor; the offline proxy reads its parameters.
		/// </summary>
		public CmdRequest request { get; private set; }

		/// <summary>
		/// The decoded reply, set just before HandleResponse.
		/// </summary>
		protected object response;

		private JToken _data;

		/// <summary>
		/// The command's name on the server.
		/// </summary>
		public virtual string command
		{
			get { return request.command; }
		}

		public CmdFlow flow
		{
			get { return GetFlow(); }
		}

		/// <summary>
		/// Whether the command waits until the play state is loaded from the server before it is sent
		/// (startSession and load are what load it).
		/// </summary>
		public bool requiresPlayStateSynchronization
		{
			get { return IsPlayStateSynchronizationRequired(); }
		}

		/// <summary>
		/// Keeps the request and serializes its parameters at once, so changes made to them later are
		/// not sent.
		/// </summary>
		protected void BuildRequest(CmdRequest request)
		{
			this.request = request;
			JObject encoded = JObject.Parse(JSONCodec.Encode(request, true));
			_data = encoded["parameters"];
			if (_data == null || _data.Type == JTokenType.Null)
			{
				_data = new JObject();
			}
			state = CmdState.PendingForStart;
		}

		/// <summary>
		/// The text of the request as the server reads it.
		/// </summary>
		public string GetRequestBody(string userID, DateTime clientTime)
		{
			JObject body = new JObject();
			body["clientTime"] = clientTime;
			body["userID"] = userID;
			body["command"] = command;
			body["data"] = _data.DeepClone();
			return body.ToString(Formatting.None);
		}

		/// <summary>
		/// A reply came (from the server or the offline proxy): it is decoded and kept for
		/// HandleReceivedResponse. Throws on a reply that doesn't fit the command's Response.
		/// </summary>
		public BaseResponse DecodeResponse(string responseBody)
		{
			response = BuildResponse(responseBody);
			state = CmdState.ReceivedResponse;
			return response as BaseResponse;
		}

		/// <summary>
		/// Gives the decoded reply to the listener.
		/// </summary>
		public void HandleReceivedResponse()
		{
			HandleResponse();
		}

		/// <summary>
		/// No reply of the server is used: the listener gets the default reply, if the command has one.
		/// </summary>
		public void ReceiveDefaultResponse()
		{
			state = CmdState.ReceivedResponse;
			HandleDefaultResponse();
		}

		public override string ToString()
		{
			return string.Format("{0} ({1}, {2})", command, flow, state);
		}

		protected abstract CmdFlow GetFlow();

		protected abstract object BuildResponse(string response);

		protected abstract void HandleResponse();

		/// <summary>
		/// Gives the listener the reply used instead of the server's. Commands without one (Question and
		/// Exchange flows) never call their listener without a server reply.
		/// </summary>
		protected virtual void HandleDefaultResponse()
		{
		}

		/// <summary>
		/// The text shown while the command is pending; null when the command shows none.
		/// </summary>
		public virtual string GetStatusMessage()
		{
			return null;
		}

		protected virtual bool IsPlayStateSynchronizationRequired()
		{
			return true;
		}
	}
}
