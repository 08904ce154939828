using System;
using System.Collections.Generic;
using UnityEngine;
using zenmetor.Gluon;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;

namespace Services
{
	/// <summary>
	/// Carries the server commands: Env.cgs hands each command over, and the netflow sends them one at a
	/// time, in order, through the cloud client (Env.gluon) and gives each its reply. In the offline build
	/// (EnvFlags.UsesOfflineProxy) no command leaves the client: the offline proxy answers them, one frame
	/// later, from the client's own rules, and keeps the player's state after them. The netflow also runs
	/// the longer network operations (an IAP purchase), and FlushOperationsQueue waits for everything
	/// queued before it.
	/// A command that gets no reply is resolved: with the auto resolver on, a Directive gets its default
	/// reply and the other commands are sent again a few times; with the auto resolver off (a dialog waits
	/// for the reply), or when that fails, Env.networkWatchdog shows the error and the game restarts.
	/// </summary>
	public class Netflow : Service
	{
		private const int MAX_RESENDS = 3;

		/// <summary>
		/// Raised with every reply of the server (or of the offline proxy), before the command's own
		/// listener gets it.
		/// </summary>
		public Action<BaseResponse> cmdResponseReceived;

		private readonly List<Cmd> _queue = new List<Cmd>();
		private readonly List<GameAction> _operations = new List<GameAction>();
		private readonly List<Action> _flushCallbacks = new List<Action>();
		private readonly OfflineProxy _offlineProxy = new OfflineProxy();

		private Cmd _sentCmd;
		private CustomGameServerMessageMessage _sentMessage;
		private float _sentTime;
		private int _resends;
		private float _resendTime = -1f;

		private int _autoResolverLocks;
		private bool _exceptionsHandling = true;

		private bool UsesOfflineProxy
		{
			get { return Env.flags.Has(EnvFlags.UsesOfflineProxy); }
		}

		private bool AutoResolverEnabled
		{
			get { return _autoResolverLocks == 0; }
		}

		#region Commands

		/// <summary>
		/// Queues the command. A unique command replaces the one of its kind and domain still waiting.
		/// </summary>
		public void Execute(Cmd cmd)
		{
			IUniqueCommand unique = cmd as IUniqueCommand;
			if (unique != null)
			{
				_queue.RemoveAll(queued => queued != _sentCmd && queued.GetType() == cmd.GetType()
					&& Equals(((IUniqueCommand)queued).UniquenessDomain, unique.UniquenessDomain));
			}
			cmd.state = CmdState.PendingForStart;
			_queue.Add(cmd);
		}

		/// <summary>
		/// Starts a network operation (an IAP purchase); FlushOperationsQueue waits for it to complete.
		/// </summary>
		public void ExecuteOperation(GameAction operation)
		{
			_operations.Add(operation);
			operation.Complete += (GameAction completed) => { _operations.Remove(completed); };
			operation.Start();
		}

		/// <summary>
		/// Calls onFlushed once every command queued so far is answered and every operation is over: at
		/// once when nothing waits.
		/// </summary>
		public void FlushOperationsQueue(Action onFlushed)
		{
			if (IsIdle())
			{
				Deliver(onFlushed);
			}
			else
			{
				_flushCallbacks.Add(onFlushed);
			}
		}

		public float GetOperationTimeout(OperationCode code)
		{
			switch (code)
			{
				case OperationCode.ZenmetorOnCGSMessage:
					return 30f;
				case OperationCode.ZenmetorOnLBEntriesByRankRange:
				case OperationCode.ZenmetorOnLBPlayerEntry:
					return 15f;
				case OperationCode.ResendRequestLater:
					return 5f;
				default:
					return 30f;
			}
		}

		#endregion

		#region Auto resolver and exceptions

		/// <summary>
		/// Turns the auto resolver off until the matching EnableAutoResolver: a command that gets no reply
		/// then shows the network error at once.
		/// </summary>
		public void DisableAutoResolver()
		{
			_autoResolverLocks++;
		}

		public void EnableAutoResolver()
		{
			if (_autoResolverLocks > 0)
			{
				_autoResolverLocks--;
			}
		}

		/// <summary>
		/// While on (the default), an exception thrown by a reply's listener is logged as handled and
		/// shown as a network error; while off (during a mission), it goes up to the crash reporter.
		/// </summary>
		public void EnableExceptionsHandling()
		{
			_exceptionsHandling = true;
		}

		public void DisableExceptionsHandling()
		{
			_exceptionsHandling = false;
		}

		#endregion

		public override void Update()
		{
			base.Update();

			if (UsesOfflineProxy)
			{
				AnswerOffline();
			}
			else
			{
				UpdateOnline();
			}

			if (_flushCallbacks.Count > 0 && IsIdle())
			{
				List<Action> callbacks = new List<Action>(_flushCallbacks);
				_flushCallbacks.Clear();
				foreach (Action callback in callbacks)
				{
					Deliver(callback);
				}
			}
		}

		public override void ShutDown()
		{
			_queue.Clear();
			_operations.Clear();
			_flushCallbacks.Clear();
			_sentCmd = null;
			_sentMessage = null;
			base.ShutDown();
		}

		private bool IsIdle()
		{
			return _queue.Count == 0 && _sentCmd == null && _operations.Count == 0;
		}

		#region Offline

		/// <summary>
		/// Answers the commands queued before this frame, in order; those their listeners queue are
		/// answered next frame. Then the offline proxy stores the state the commands left.
		/// </summary>
		private void AnswerOffline()
		{
			if (_queue.Count == 0)
			{
				return;
			}
			List<Cmd> commands = new List<Cmd>(_queue);
			foreach (Cmd cmd in commands)
			{
				// Taken one by one: those after a listener that throws (exceptions handling off) wait
				// for the next frame.
				_queue.Remove(cmd);
				cmd.state = CmdState.SentAndWaitingForResponse;
				if (cmd.flow == CmdFlow.Directive)
				{
					// The client has applied the change already: the default reply is the answer.
					Deliver(cmd.ReceiveDefaultResponse);
				}
				else
				{
					Cmd asked = cmd;
					Deliver(() => AnswerOffline(asked));
				}
			}
			_offlineProxy.StoreState();
		}

		/// <summary>
		/// A command the offline proxy has no answer for goes as one the server doesn't answer: it waits
		/// at the head of the queue to be sent again, and fails when the auto resolver gives up on it.
		/// </summary>
		private void AnswerOffline(Cmd cmd)
		{
			string answer = _offlineProxy.Answer(cmd);
			if (answer == null)
			{
				_queue.Insert(0, cmd);
				_sentCmd = cmd;
				OnNoResponse("the offline proxy has no answer");
				return;
			}
			HandleResponse(cmd, answer);
		}

		#endregion

		#region Online

		private void UpdateOnline()
		{
			if (_sentCmd != null)
			{
				WaitForResponse();
				return;
			}

			if (_resendTime >= 0f && Env.realTime.SinceStartup < _resendTime)
			{
				return;
			}
			_resendTime = -1f;

			if (Env.gluon == null || !Env.gluon.IsConnectionEstablished())
			{
				// ZenmetorOn reconnects by itself; the queue waits for it.
				return;
			}

			Cmd cmd = _queue.Find(CanBeSent);
			if (cmd != null)
			{
				Send(cmd);
			}
		}

		/// <summary>
		/// A command waits for the play state to be loaded if it needs it; one that is not time critical
		/// also waits while a mission is played.
		/// </summary>
		private bool CanBeSent(Cmd cmd)
		{
			if (cmd.requiresPlayStateSynchronization && !Env.flags.Has(EnvFlags.PlayStateLoaded))
			{
				return false;
			}
			IUniqueCommand unique = cmd as IUniqueCommand;
			if (unique != null && !unique.IsTimeCritical && Env.play != null && !Env.play.NetworkCommunicationAllowed)
			{
				return false;
			}
			return true;
		}

		private void Send(Cmd cmd)
		{
			PlayerInfo player = Gluon.Instance.playerInfo;
			string body = cmd.GetRequestBody(player == null ? string.Empty : player.playerId, Env.serverTime.UtcNow);
			string status = cmd.GetStatusMessage();
			if (!string.IsNullOrEmpty(status))
			{
				Debug.Log("Netflow: " + status);
			}

			_sentCmd = cmd;
			_sentTime = Env.realTime.SinceStartup;
			cmd.state = CmdState.SentAndWaitingForResponse;
			_sentMessage = Env.gluon.SendCGSMessage(body, GetOperationTimeout(OperationCode.ZenmetorOnCGSMessage));
			if (_sentMessage == null)
			{
				OnNoResponse("the message could not be sent");
			}
		}

		private void WaitForResponse()
		{
			if (_sentMessage.complete)
			{
				if (_sentMessage.succeeded)
				{
					Cmd cmd = _sentCmd;
					string responseBody = _sentMessage.response;
					FinishSending(cmd);
					Deliver(() => HandleResponse(cmd, responseBody));
				}
				else
				{
					OnNoResponse("the server did not take the request");
				}
			}
			else if (Env.realTime.SinceStartup - _sentTime > GetOperationTimeout(OperationCode.ZenmetorOnCGSMessage) + GetOperationTimeout(OperationCode.ResendRequestLater))
			{
				// The message has its own timeout: this is a guard for one that never completes.
				OnNoResponse("no reply in time");
			}
		}

		private void FinishSending(Cmd cmd)
		{
			_queue.Remove(cmd);
			_sentCmd = null;
			_sentMessage = null;
			_resends = 0;
		}

		private void OnNoResponse(string reason)
		{
			Cmd cmd = _sentCmd;
			_sentCmd = null;
			_sentMessage = null;
			Debug.LogWarning("Netflow: " + cmd + ": " + reason);

			if (AutoResolverEnabled)
			{
				if (cmd.flow == CmdFlow.Directive)
				{
					FinishSending(cmd);
					Deliver(cmd.ReceiveDefaultResponse);
					return;
				}
				if (_resends < MAX_RESENDS)
				{
					_resends++;
					cmd.state = CmdState.PendingForStart;
					_resendTime = Env.realTime.SinceStartup + GetOperationTimeout(OperationCode.ResendRequestLater);
					return;
				}
			}

			FinishSending(cmd);
			cmd.state = CmdState.Failed;
			DispatchError(cmd + ": " + reason);
		}

		#endregion

		private void HandleResponse(Cmd cmd, string responseBody)
		{
			BaseResponse response = cmd.DecodeResponse(responseBody);
			if (response != null)
			{
				LangUtils.InvokeEvent(cmdResponseReceived, response);
			}
			cmd.HandleReceivedResponse();
		}

		/// <summary>
		/// Runs a listener of the flow, catching what it throws while exceptions handling is on.
		/// </summary>
		private void Deliver(Action delivery)
		{
			if (delivery == null)
			{
				return;
			}
			if (!_exceptionsHandling)
			{
				delivery();
				return;
			}
			try
			{
				delivery();
			}
			catch (Exception ex)
			{
				Zenmetor.Crittercism.Crittercism.LogHandledException(ex);
				DispatchError(ex.Message);
			}
		}

		private void DispatchError(string printout)
		{
			NetworkErrorDesc desc = new NetworkErrorDesc();
			desc.caption = Strings.GetParticularString("Dialog caption for network error", "Cannot Connect to Server");
			desc.message = Strings.GetParticularString("Dialog message for network error", "Please check your internet connection, then restart the game");
			desc.dialogType = ErrorDialogType.Restart;
			desc.printoutUI = printout;
			Env.networkWatchdog.ErrorDispatch(desc);
		}
	}
}
