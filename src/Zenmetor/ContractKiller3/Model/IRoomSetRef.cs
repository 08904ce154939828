/*
 * Gives the room set type of a mission.
 */
namespace Zenmetor.ContractKiller3.Model{
    public interface IRoomSetRef{
        RoomWaveSet.RoomSetType GetMissionRoomSetType();
    }
}
