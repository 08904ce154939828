/*
 * Holds sound ids for a drone's activate, death, idle, move and shoot events, matching the calls
 * on IDroneSoundModel.
 */
namespace Zenmetor.ContractKiller3.Model{
    public interface IDroneSoundRef{
        string activate_sound_id { get; set; }
        string death_sound_id { get; set; }
        string idle_sound_id { get; set; }
        string move_sound_id { get; set; }
        string shoot_sound_id { get; set; }
    }
}
