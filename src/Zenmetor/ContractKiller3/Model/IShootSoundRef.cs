/*
 * Exposes a settable shoot_sound_id string.
 */
namespace Zenmetor.ContractKiller3.Model{
    public interface IShootSoundRef{
        string shoot_sound_id { get; set; }
    }
}
