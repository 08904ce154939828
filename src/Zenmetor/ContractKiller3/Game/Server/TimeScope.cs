/*
 * Names time spans from an hour up to a season.
 */
namespace Zenmetor.ContractKiller3.Game.Server{
    public enum TimeScope{
        Hour,
        Day,
        Week,
        Month,
        Season
    }
}
