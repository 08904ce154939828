/// <summary>
/// The clan services: the local player's clan with its rules and operations, and the chat.
/// </summary>
public static partial class Env
{
	public static Services.ClanService clan;
	public static Services.ChatService chat;
}
