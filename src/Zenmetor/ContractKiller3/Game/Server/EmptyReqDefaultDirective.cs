using System;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// A Directive command without parameters whose reply carries nothing: a subclass only names the
	/// command. The default reply is an empty DefaultResponse.
	/// </summary>
	public abstract class EmptyReqDefaultDirective : Cmd
	{
		public Action<DefaultResponse> OnResponse;

		protected EmptyReqDefaultDirective()
		{
			BuildRequest(new Request(command));
		}

		public abstract override string command { get; }

		public class Request : CmdRequest
		{
			public Cmd.Parameters parameters = new Cmd.Parameters();

			private readonly string _command;

			public Request(string command)
			{
				_command = command;
			}

			public override string command { get { return _command; } }
		}

		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Directive;
		}

		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<DefaultResponse>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}

		protected override void HandleResponse()
		{
			if (OnResponse != null)
			{
				OnResponse((DefaultResponse)response);
			}
		}

		protected override void HandleDefaultResponse()
		{
			if (OnResponse != null)
			{
				OnResponse(new DefaultResponse());
			}
		}
	}
}
