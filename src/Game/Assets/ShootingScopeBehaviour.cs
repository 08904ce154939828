using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Game.Assets
{
	/// <summary>
	/// The scope view of a weapon while zoomed: it shows the charge building up before the first
	/// shot (for weapons with a start delay) and the kick of each shot. Outside the zoom it keeps
	/// still.
	/// </summary>
	public class ShootingScopeBehaviour : MonoBehaviour
	{
		FireType _fireType;
		float _fireRate;
		float _startDelay;
		float _shootingTime;

		public bool isShooting { get; private set; }

		public int shotsSeen { get; private set; }

		/// <summary>
		/// 0 to 1: how far the charge before the first shot has come.
		/// </summary>
		public float charge
		{
			get { return _startDelay > 0f ? Mathf.Clamp01(_shootingTime / _startDelay) : (isShooting ? 1f : 0f); }
		}

		public void Init(FireType fireType, float fireRate, float startDelay)
		{
			_fireType = fireType;
			_fireRate = fireRate;
			_startDelay = startDelay;
			isShooting = false;
			_shootingTime = 0f;
		}

		public void SetShooting(bool shooting, bool zoomMode)
		{
			isShooting = shooting && zoomMode;
			_shootingTime = 0f;
		}

		public void ShotOccured(bool zoomMode)
		{
			if (zoomMode)
				++shotsSeen;
		}

		void Update()
		{
			if (isShooting)
				_shootingTime += Time.deltaTime;
		}
	}
}
