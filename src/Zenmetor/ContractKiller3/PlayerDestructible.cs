using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player's health, with armour: while the player hides in cover a hit takes only the damage
	/// that goes through cover.
	/// </summary>
	public class PlayerDestructible : ArmoredDestructible
	{
		PlayerUnit _player;

		protected override float GetActualDamage(DamageDescription damage)
		{
			if (_player == null)
				_player = GetComponentInParent<PlayerUnit>();

			if (_player != null && _player.IsCovering)
				return damage.cover_damage;
			return damage.damage;
		}
	}
}
