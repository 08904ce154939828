/*
 * Gives a field's width and height.
 */
namespace Zenmetor.ContractKiller3.Game.Server{
    public interface IFieldSize{
        int width { get; }
        int height { get; }
    }
}
