using System;
using System.Collections.Generic;
using zenmetor.Gluon;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using JSONCodec = Zenmetor.JSON.JSONCodec;

namespace Services
{
	/// <summary>
	/// The player's mailbox on the online service: the server's mails about rewards, event results and battles.
	/// Poll reads the unread mails that the game acts on and hands them to Play by subject; GetMail reads mails for
	/// the screens (the battle log). A mail handed to Play stays pending until Play lets it go (ValidateRemovedMail):
	/// a pending mail is not handed over again, and one that is let go while still unread on the server comes again
	/// with the next poll. Play marks mails read on the server through the game server's command (MarkMailAsReadCGS)
	/// or the online service (MarkAsReadZenmetorOn). One request runs at a time (IsInIdleState). The mailbox is polled
	/// every POLL_INTERVAL_SEC outside gameplay; MailOffline is the offline build's mailbox on the device.
	/// </summary>
	public class Mail : Service
	{
		private const float POLL_INTERVAL_SEC = 60f;
		private const float DEFAULT_TIMEOUT_SEC = 15f;

		/// <summary>
		/// The subjects that Poll hands to Play.
		/// </summary>
		private static readonly List<string> POLLED_SUBJECTS = new List<string>
		{
			Consts.CURRENCY_MAIL_SUBJECT,
			Consts.CVAOFFER_MAIL_SUBJECT,
			Consts.PVP_EVENT_FINISHED_MAIL_SUBJECT,
			Consts.PVP_BRACKET_EVENT_FINISHED_MAIL_SUBJECT,
			Consts.PVP_EVENT_LOST_DUEL_MAIL_SUBJECT,
			Consts.CLAN_WARS_SEASON_FINISHED_MAIL_SUBJECT,
		};

		private const string BODY_TYPES_NAMESPACE = "Zenmetor.ContractKiller3.Game.Server.";

		private bool _requestInProgress;
		private readonly HashSet<string> _pendingIds = new HashSet<string>();
		private float _lastPollTime = float.MinValue;

		public override void Update()
		{
			base.Update();
			if (Env.flags.Has(EnvFlags.PlayStateLoaded) && !Env.flags.Has(EnvFlags.GameplayRunning) &&
				Env.realTime.SinceStartup - _lastPollTime >= POLL_INTERVAL_SEC)
			{
				Poll();
			}
		}

		public bool IsInIdleState()
		{
			return !_requestInProgress;
		}

		/// <summary>
		/// Reads the unread mails of the polled subjects and hands those not pending to Play.
		/// </summary>
		public void Poll()
		{
			Poll(null);
		}

		/// <summary>
		/// Poll, then onComplete, whether the mailbox could be read or not (at once when a request is under way).
		/// </summary>
		public void Poll(Action onComplete)
		{
			if (_requestInProgress)
			{
				onComplete.InvokeEvent();
				return;
			}

			_lastPollTime = Env.realTime.SinceStartup;
			GetMail(response =>
			{
				Dispatch(response.messages);
				onComplete.InvokeEvent();
			}, onComplete, 0, false, POLLED_SUBJECTS);
		}

		/// <summary>
		/// Reads the mails of the given subjects (the read ones too when includeRead is set): onSuccess gets them,
		/// or onFail runs when the mailbox can't be read or another request is under way. A timeout of 0 is the
		/// default one.
		/// </summary>
		public void GetMail(Action<GetMailResponse> onSuccess, Action onFail, float timeout, bool includeRead, List<string> subjects)
		{
			if (_requestInProgress)
			{
				onFail.InvokeEvent();
				return;
			}

			_requestInProgress = true;
			RequestMail(subjects, includeRead, timeout == 0 ? DEFAULT_TIMEOUT_SEC : timeout, response =>
			{
				_requestInProgress = false;
				if (response != null)
				{
					onSuccess.InvokeEvent(response);
				}
				else
				{
					onFail.InvokeEvent();
				}
			});
		}

		/// <summary>
		/// Marks mails read through the game server's command; onComplete runs when the server has taken it.
		/// </summary>
		public virtual void MarkMailAsReadCGS(List<string> ids, Action onComplete)
		{
			if (ids == null || ids.Count == 0)
			{
				onComplete.InvokeEvent();
				return;
			}

			Cmd_markMailMessagesAsRead cmd = new Cmd_markMailMessagesAsRead(new Cmd_markMailMessagesAsRead.Request.Parameters
			{
				idContainer = new Cmd_markMailMessagesAsRead.MailIdsContainer { ids = new List<string>(ids) }
			});
			cmd.OnResponse = response => onComplete.InvokeEvent();
			Env.cgs.Send(cmd);
		}

		public void MarkMailAsReadCGS(string id, Action onComplete)
		{
			MarkMailAsReadCGS(new List<string> { id }, onComplete);
		}

		/// <summary>
		/// Marks a mail read through the online service; onComplete runs only when that succeeded.
		/// </summary>
		public void MarkAsReadZenmetorOn(string id, Action onComplete)
		{
			MarkAsRead(id, DEFAULT_TIMEOUT_SEC, success =>
			{
				if (success)
				{
					onComplete.InvokeEvent();
				}
			});
		}

		/// <summary>
		/// Play is done with the mails: they are no longer pending.
		/// </summary>
		public void ValidateRemovedMails(List<string> ids)
		{
			foreach (string id in ids)
			{
				ValidateRemovedMail(id);
			}
		}

		public void ValidateRemovedMail(string id)
		{
			_pendingIds.Remove(id);
		}

		/// <summary>
		/// Reads the mailbox from the online service; onResponse gets the mails, or null when it can't be read.
		/// </summary>
		protected virtual void RequestMail(List<string> subjects, bool includeRead, float timeout, Action<GetMailResponse> onResponse)
		{
			Gluon.Instance.GetMail(subjects, includeRead, message =>
			{
				onResponse(message.succeeded ? message.response : null);
			}, timeout);
		}

		/// <summary>
		/// Marks a mail read on the online service; onComplete gets whether it was.
		/// </summary>
		protected virtual void MarkAsRead(string id, float timeout, Action<bool> onComplete)
		{
			Gluon.Instance.MarkMailAsRead(id, message => onComplete(message.succeeded), timeout);
		}

		/// <summary>
		/// Hands the unread mails that are not pending to Play, by subject; they are pending from now on.
		/// </summary>
		private void Dispatch(List<MailMessage> messages)
		{
			List<MailMessage> currency = new List<MailMessage>();
			List<MailMessage> offers = new List<MailMessage>();
			List<MailMessage> events = new List<MailMessage>();
			foreach (MailMessage message in messages)
			{
				if (message.isRead || _pendingIds.Contains(message.id))
				{
					continue;
				}
				_pendingIds.Add(message.id);

				if (message.subject == Consts.CURRENCY_MAIL_SUBJECT)
				{
					currency.Add(message);
				}
				else if (message.subject == Consts.CVAOFFER_MAIL_SUBJECT)
				{
					offers.Add(message);
				}
				else
				{
					events.Add(message);
				}
			}

			if (currency.Count > 0)
			{
				Env.play.AddPartnerCurrencyFrom(currency);
			}
			if (offers.Count > 0)
			{
				Env.play.AddRewardFrom(offers);
			}
			foreach (MailMessage message in events)
			{
				DispatchEvent(message);
			}
		}

		private void DispatchEvent(MailMessage message)
		{
			if (message.subject == Consts.PVP_BRACKET_EVENT_FINISHED_MAIL_SUBJECT)
			{
				Env.play.PVPBracketEventFinished(JSONCodec.Decode<PVPBracketEventFinishedBody>(message.body, BODY_TYPES_NAMESPACE), message.id);
			}
			else if (message.subject == Consts.PVP_EVENT_FINISHED_MAIL_SUBJECT)
			{
				Env.play.PVPEventFinished(JSONCodec.Decode<PVPEventFinishedBody>(message.body, BODY_TYPES_NAMESPACE), message.id);
			}
			else if (message.subject == Consts.PVP_EVENT_LOST_DUEL_MAIL_SUBJECT)
			{
				Env.play.PVPEventLostDuel(JSONCodec.Decode<PVPEventLostDuelBody>(message.body, BODY_TYPES_NAMESPACE), message.id);
			}
			else if (message.subject == Consts.CLAN_WARS_SEASON_FINISHED_MAIL_SUBJECT)
			{
				Env.play.ClanWarsSeasonFinished(JSONCodec.Decode<ClanWarsSeasonFinishedBody>(message.body, BODY_TYPES_NAMESPACE), message.id);
			}
		}
	}
}
