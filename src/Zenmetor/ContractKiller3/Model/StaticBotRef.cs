namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Describes a static bot.  Our current version of bots is based on missions, but we need a static
    /// bot for pre-pvp (it's so dang easy to implement a static bot instead of a mission-referencing bot, hence why we aren't using missions
    /// for this.
    /// </summary>
    public class StaticBotRef : EntityRef
    {
        /// <summary>
        /// Display name. Unlike BotRef, a static bot carries no other data.
        /// </summary>
        public string name;
    }
}
