using System;
using System.Collections.Generic;
using UnityEngine;
using zenmetor.Gluon;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using JSONCodec = Zenmetor.JSON.JSONCodec;

namespace Services
{
	/// <summary>
	/// The mailbox of the offline build (EnvFlags.UsesOfflineProxy): no server sends mail, so the mails live on the
	/// device (in PlayerPrefs) and the mailbox requests are answered from there. Nothing arrives by itself, so the
	/// mailbox is not polled on a timer: the landing screen reads it (LocalMail). TestReceiveMessage puts a test
	/// battle report into it (a debug button of the landing screen).
	/// </summary>
	public class MailOffline : Mail
	{
		private const string MAILBOX_PREFS_KEY = "MailOffline.Mailbox";
		private const string MAIL_TYPES_NAMESPACE = "zenmetor.Gluon.";

		public override void Update()
		{
		}

		/// <summary>
		/// Delivers an unread report of a defence that the base won, with nothing lost.
		/// </summary>
		public static void TestReceiveMessage()
		{
			DefenseBody body = new DefenseBody();
			body.hadWin = true;
			body.activatedTraps = new List<string>();

			List<MailMessage> mailbox = Load();
			mailbox.Add(new MailMessage
			{
				id = Guid.NewGuid().ToString("N"),
				subject = Consts.DEFENSE_MAIL_SUBJECT,
				body = JSONCodec.Encode(body, false),
			});
			Save(mailbox);
		}

		/// <summary>
		/// The mails are marked read in the device's mailbox too; the command itself is answered by the offline proxy.
		/// </summary>
		public override void MarkMailAsReadCGS(List<string> ids, Action onComplete)
		{
			if (ids != null)
			{
				MarkRead(ids);
			}
			base.MarkMailAsReadCGS(ids, onComplete);
		}

		protected override void RequestMail(List<string> subjects, bool includeRead, float timeout, Action<GetMailResponse> onResponse)
		{
			GetMailResponse response = new GetMailResponse();
			foreach (MailMessage message in Load())
			{
				if ((includeRead || !message.isRead) && (subjects == null || subjects.Contains(message.subject)))
				{
					response.messages.Add(message);
				}
			}
			onResponse(response);
		}

		protected override void MarkAsRead(string id, float timeout, Action<bool> onComplete)
		{
			onComplete(MarkRead(new List<string> { id }));
		}

		/// <summary>
		/// Marks the mails of the ids read; false when none of them is in the mailbox.
		/// </summary>
		private static bool MarkRead(List<string> ids)
		{
			bool found = false;
			List<MailMessage> mailbox = Load();
			foreach (MailMessage message in mailbox)
			{
				if (ids.Contains(message.id))
				{
					message.isRead = true;
					found = true;
				}
			}
			if (found)
			{
				Save(mailbox);
			}
			return found;
		}

		private static List<MailMessage> Load()
		{
			string json = PlayerPrefs.GetString(MAILBOX_PREFS_KEY, string.Empty);
			return string.IsNullOrEmpty(json) ? new List<MailMessage>() : JSONCodec.Decode<List<MailMessage>>(json, MAIL_TYPES_NAMESPACE);
		}

		private static void Save(List<MailMessage> mailbox)
		{
			PlayerPrefs.SetString(MAILBOX_PREFS_KEY, JSONCodec.Encode(mailbox, false));
			PlayerPrefs.Save();
		}
	}
}
