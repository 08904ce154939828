using System;
using UnityEngine;

namespace Zenmetor.CharacterActor
{
	/// <summary>
	/// The laser of a sniper rifle: the sight (the glow at the muzzle) and the ray can be switched
	/// separately; a boost brightens the glow for a time and then calls back. The ray points at
	/// TargeterOverride when it is set.
	/// </summary>
	public class LaserSight : MonoBehaviour
	{
		Action _onBoostAtMax;
		float _boostTimeLeft;

		public Func<Vector3> TargeterOverride { get; set; }

		public bool isOn { get; private set; }

		public bool isRayOn { get; private set; }

		public bool isBoosting { get; private set; }

		/// <summary>
		/// Switches the sight and its ray together; switching off also cancels a boost.
		/// </summary>
		public void Switch(bool on)
		{
			isOn = on;
			isRayOn = on;
			if (!on)
			{
				isBoosting = false;
				_onBoostAtMax = null;
			}
		}

		public void SwitchRay(bool on)
		{
			isRayOn = on && isOn;
		}

		public void PlayBoost(float time, Action onMax)
		{
			isBoosting = true;
			_boostTimeLeft = time;
			_onBoostAtMax = onMax;
		}

		void Update()
		{
			if (!isBoosting)
				return;

			_boostTimeLeft -= Time.deltaTime;
			if (_boostTimeLeft <= 0f)
			{
				isBoosting = false;
				var onMax = _onBoostAtMax;
				_onBoostAtMax = null;
				if (onMax != null)
					onMax();
			}
		}
	}
}
