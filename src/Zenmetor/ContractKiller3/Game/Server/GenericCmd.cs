using System;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// A command whose request is just its parameters and whose reply decodes into TResponse: a
	/// subclass names the command and picks its flow.
	/// </summary>
	public abstract class GenericCmd<TParameters, TResponse> : Cmd
		where TParameters : Cmd.Parameters
		where TResponse : BaseResponse
	{
		public Action<TResponse> OnResponse;

		protected GenericCmd(TParameters parameters)
		{
			Request request = new Request(command);
			request.parameters = parameters;
			BuildRequest(request);
		}

		public abstract override string command { get; }

		public class Request : CmdRequest
		{
			public TParameters parameters;

			private readonly string _command;

			public Request(string command)
			{
				_command = command;
			}

			public override string command { get { return _command; } }
		}

		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<TResponse>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}

		protected override void HandleResponse()
		{
			if (OnResponse != null)
			{
				OnResponse((TResponse)response);
			}
		}
	}
}
