using UnityEngine;

namespace Game.Assets
{
	/// <summary>
	/// An effect a weapon plays at every shot (a trail, a flash of its own), placed where the shot
	/// starts and turned along it.
	/// </summary>
	public class WeaponShotEffect : MonoBehaviour
	{
		public int shotsPlayed { get; private set; }

		public void Play(Vector3 position, Vector3 direction)
		{
			transform.position = position;
			if (direction.sqrMagnitude > 0f)
				transform.forward = direction;
			++shotsPlayed;
		}
	}
}
