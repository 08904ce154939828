using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Services
{
	/// <summary>
	/// The chat: the panel of the menu screens (ScreensManager.ChatView) and the clan's channel,
	/// where the game posts notices of what members did.
	/// </summary>
	public class ChatService : Service
	{
		public bool IsPanelOpened()
		{
			return ScreensManager.Exists() && ScreensManager.Instance.ChatView != null && ScreensManager.Instance.ChatView.isOpened;
		}

		/// <summary>
		/// Posts the text to the channel of the player's clan (ClanRules.GetClanChannelName); nothing
		/// outside a clan. This build has no chat server, so the notice goes to the log.
		/// </summary>
		public void SendClanChatNotification(string message, bool asSystemMessage)
		{
			if (!Env.clan.rules.IsInClan())
			{
				return;
			}
			string channel = Env.clan.rules.GetClanChannelName();
			Debug.Log("Chat [" + channel + "]" + (asSystemMessage ? " (notice)" : string.Empty) + ": " + message);
		}
	}
}
