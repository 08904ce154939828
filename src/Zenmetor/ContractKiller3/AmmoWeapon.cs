using UnityEngine;
using Game.Assets;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A gun with a clip. A shot uses one round and fires bulletsPerShot bullets, each spread within a
	/// cone of dispersion degrees and traced against collisionLayerMask; a bullet that hits a Hitable
	/// damages its destructible. An empty clip reloads for reloadTime, during which the gun can't
	/// shoot. Shots of an unsilenced gun are heard by everyone (MessageShotOccured).
	/// </summary>
	public class AmmoWeapon : Weapon
	{
		public const float MAX_SHOT_DISTANCE = 1000f;

		public MuzzleEffect muzzleEffect;

		public float shotInterval = 0.1f;
		public float reloadTime;
		public float dispersion;
		public float projectileSpeed = 150f;
		public float playHitEffectProbability = 1f;
		public int bulletsPerShot = 1;
		public int bulletsInBurst = 1;
		public bool silenced;
		public int collisionLayerMask;

		protected AmmoDurableProvider _ammoProvider = new AmmoDurableProvider(0, true);
		protected DamageDescription _damage = new DamageDescription(0f);
		protected float _globalDamageMultiplier = 1f;
		protected float _muzzleEffectAlpha = 1f;
		protected Transform _firingDummy;

		ISoundEffect _shotSound;
		ISoundEffect _reloadSound;
		float _shotDamageMultiplier = 1f;
		float _reloadTimeLeft;

		protected WeaponShotEffect ShotEffect { get; set; }

		public int ammo
		{
			get { return _ammoProvider.ammo; }
		}

		public int ammoCapacity
		{
			get { return _ammoProvider.capacity; }
		}

		public bool isReloading { get; private set; }

		/// <summary>
		/// Where bullets start.
		/// </summary>
		protected virtual Vector3 firingPosition
		{
			get { return _firingDummy != null ? _firingDummy.position : transform.position; }
		}

		/// <summary>
		/// Where the shot is seen to start (the muzzle flash, the trail).
		/// </summary>
		protected virtual Vector3 visualPosition
		{
			get { return _firingDummy != null ? _firingDummy.position : transform.position; }
		}

		protected override void Update()
		{
			base.Update();

			if (isReloading)
			{
				_reloadTimeLeft -= Time.deltaTime;
				if (_reloadTimeLeft <= 0f)
					FinishReloading();
			}
		}

		public virtual bool CheckShotAbility()
		{
			return !isReloading && _ammoProvider.AnyAmmoLeft();
		}

		/// <summary>
		/// A shot in the direction; damageMultiplier scales its damage (0 makes a harmless shot).
		/// Nothing happens while the gun can't shoot.
		/// </summary>
		public virtual void MakeShot(Vector3 dir, float damageMultiplier)
		{
			if (!CheckShotAbility())
				return;

			OccureShot();

			Vector3 direction = dir.sqrMagnitude > 0f ? dir.normalized : transform.forward;
			if (CanPlayMuzzleEffect() && muzzleEffect != null)
				muzzleEffect.Play(visualPosition, direction, _muzzleEffectAlpha);

			_shotDamageMultiplier = damageMultiplier;
			for (int i = 0; i < Mathf.Max(1, bulletsPerShot); ++i)
			{
				Vector3 bulletDirection = (direction + Random.insideUnitSphere * Mathf.Tan(dispersion * Mathf.Deg2Rad)).normalized;
				RaycastHit hit;
				if (Physics.Raycast(firingPosition, bulletDirection, out hit, MAX_SHOT_DISTANCE, collisionLayerMask))
				{
					Hitable hitable = hit.collider != null ? hit.collider.GetComponent<Hitable>() : null;
					if (hitable != null && hitable.destructible != null)
						Damage(hitable, hit.distance, hit.point);
				}
			}
			_shotDamageMultiplier = 1f;
		}

		/// <summary>
		/// The shot itself: a round goes, the sound plays, the others hear it, and an empty clip
		/// starts reloading.
		/// </summary>
		protected virtual void OccureShot()
		{
			_ammoProvider.Consume(1);

			if (_shotSound != null)
				_shotSound.Play(visualPosition);
			if (ShotEffect != null)
				ShotEffect.Play(visualPosition, transform.forward);
			if (!silenced)
				GameMessenger.Get<MessageShotOccured>().Send(this);

			if (!_ammoProvider.AnyAmmoLeft())
				StartReload();
		}

		protected virtual DamageDescription ModifyDamage(DamageDescription damageDescription, float distance)
		{
			return damageDescription;
		}

		/// <summary>
		/// The damage of one bullet that hit the hitable distance away at hitPoint.
		/// </summary>
		protected virtual DamageResult Damage(Hitable hitable, float distance, Vector3 hitPoint)
		{
			DamageDescription damage = ModifyDamage(_damage, distance);
			float multiplier = _globalDamageMultiplier * _shotDamageMultiplier;
			var projectile = new ProjectileDamageDescription(damage.damage * multiplier, damage.human_multiplier,
				damage.turrets_multiplier, damage.explosives_multiplier, damage.cover_damage * multiplier,
				damage.stun, damage.critical, hitPoint - firingPosition, hitPoint, impactForceFactor);
			return hitable.destructible.ReceiveDamage(this, projectile, hitable);
		}

		protected virtual bool CanPlayMuzzleEffect()
		{
			return true;
		}

		/// <summary>
		/// Starts refilling the clip; an endless or full clip, or a reload already going, is left
		/// alone.
		/// </summary>
		public void StartReload()
		{
			if (isReloading || _ammoProvider.endless || _ammoProvider.IsFull())
				return;

			isReloading = true;
			_reloadTimeLeft = reloadTime;
			if (_reloadSound != null)
				_reloadSound.Play(visualPosition);
			if (_reloadTimeLeft <= 0f)
				FinishReloading();
		}

		/// <summary>
		/// Ends a reload at once, with a full clip.
		/// </summary>
		public void FinishReloading()
		{
			isReloading = false;
			_reloadTimeLeft = 0f;
			_ammoProvider.Reload();
		}

		protected void InitSound(string soundId)
		{
			_shotSound = string.IsNullOrEmpty(soundId) ? null : SoundManager.SoundManager.Instance.GetEffect(soundId);
		}

		protected void InitReloadSound(string soundId)
		{
			_reloadSound = string.IsNullOrEmpty(soundId) ? null : SoundManager.SoundManager.Instance.GetEffect(soundId);
		}

		/// <summary>
		/// The child transform named so, at any depth; null when there is none.
		/// </summary>
		protected static Transform FindDummyInTransform(Transform root, string dummyName)
		{
			return Utils.FindChildTransform(root, dummyName);
		}
	}

	/// <summary>
	/// The muzzle flash of a gun, shown for a moment at each shot.
	/// </summary>
	public class MuzzleEffect : MonoBehaviour
	{
		public float lifeTime = 0.05f;

		float _timeLeft;

		public float alpha { get; private set; }

		public void Play(Vector3 position, Vector3 direction, float alpha = 1f)
		{
			transform.position = position;
			if (direction.sqrMagnitude > 0f)
				transform.forward = direction;
			this.alpha = alpha;
			_timeLeft = lifeTime;
			gameObject.SetActive(true);
		}

		public void SetLayer(int layer)
		{
			Utils.SetObjectLayer(gameObject, layer);
		}

		void Update()
		{
			if (_timeLeft <= 0f)
				return;

			_timeLeft -= Time.deltaTime;
			if (_timeLeft <= 0f)
				gameObject.SetActive(false);
		}
	}
}
