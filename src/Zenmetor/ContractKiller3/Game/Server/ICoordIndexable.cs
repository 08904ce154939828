/*
 * Lets a grid of T be read and written by Coord, with IsValid to check a coordinate first.
 */
namespace Zenmetor.ContractKiller3.Game.Server{
    public interface ICoordIndexable<T>{
        T this[Coord coord]{ get; set; }

        bool IsValid(Coord coord);
    }
}
