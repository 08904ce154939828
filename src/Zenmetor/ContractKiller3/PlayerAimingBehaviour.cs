/*
 * Player aiming built on the looking behaviour. Each Update advances a sine-shaped crosshair
 * wander and a recoil offset, and both rotate the look orientation. Wander is applied only while
 * the current PlayerWeapon is in zoom mode. Recoil runs once accuracy data has arrived through
 * MessageAccuracyDataSetChanged. Each shot from the weapon subscribed in WeaponChanged records the
 * current accumulated recoil and picks a new random direction. UpdateRecoil averages the live
 * shots along the weapon's recoil curve, clamps the result, and eases back to zero once no shots
 * remain.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
    public class PlayerAimingBehaviour : CharacterAimingBehaviour, 
        Message.ISubscriber, MessageAccuracyDataSetChanged.ISubscriber
    {
        /// <summary>
        /// Each shot stores the recoil offset at the moment it fired, plus its elapsed time along
        /// the curve.
        /// </summary>
        class Recoil
        {
            public float startX;
            public float startY;
            public float lifeTime;
            public Recoil(float x, float y, float t)
            {
                startX = x;
                startY = y;
                lifeTime = t;
            }
        }

        AccuracyDataSet _accuracyData;

        List<Recoil> _recoils = new List<Recoil>();
        /// <summary>
        /// This one direction is shared by every live Recoil entry, so a new shot also redirects
        /// earlier shots still on the curve.
        /// </summary>
        Vector2 _recoildDirection;
        float _recoilEndSpeed;
        float _recoilTime;
        float _recoilAccumX;
        float _recoilAccumY;

        private Vector2 _wanderTimeMs = new Vector2(1.9f, 1.9f);
        /// <summary>
        /// The current time starts above the period, so the first Update picks a wander amplitude
        /// at once.
        /// </summary>
        private Vector2 _wanderCurTimeMs = new Vector2(4.7f, 4.7f);
        private Vector2 _wanderMaxDelta;
        private Vector2 _wanderCurDelta;
        private Vector2 _wanderDesiredDelta;

        private PlayerWeapon _currentWeapon;

        public override void Init(Zenmetor.Actor.Actor actor)
        {
            base.Init(actor);
            GameMessenger.Get<MessageAccuracyDataSetChanged>().Subscribe(this);
            RequireLooking();
        }

        public override void Cleanup()
        {
            GameMessenger.Get<MessageAccuracyDataSetChanged>().Unsubscribe(this);
            base.Cleanup();
        }

        public override void Update()
        {
            base.Update();
            float deltaTime = Time.deltaTime;
            UpdateWander(deltaTime);
            UpdateRecoil(deltaTime);

            if (_currentWeapon != null && _currentWeapon.zoomMode) {
                // Wander is a per-frame rotation, scaled by timeScale so it slows along with game
                // time.
                RotateLookDirection(_wanderCurDelta.x * Time.timeScale, _wanderCurDelta.y * Time.timeScale);
            }
        }

        public override bool isAimed
        {
            get { return true; }
        }

        protected override void WeaponChanged(IWeapon newWeapon, IWeapon oldWeapon)
        {
            if (oldWeapon != null)
            {
                (oldWeapon as PlayerWeapon).ShotOccured -= new Action(ShotOccured);
            }
            if (newWeapon is PlayerWeapon)
            {
                _currentWeapon = newWeapon as PlayerWeapon;
                // The same wander amplitude is used on both axes.
                _wanderMaxDelta = new Vector2(_currentWeapon.crosshairWander, _currentWeapon.crosshairWander);
                _currentWeapon.ShotOccured += new Action(ShotOccured);
            }
        }

        private void ShotOccured()
        {
            var maxRecoil = new Vector2(_accuracyData.recoil_horizontal,
                _accuracyData.recoil_vertical);

            _recoils.Add(new Recoil(_recoilAccumX, _recoilAccumY, 0));
            _recoildDirection.x = maxRecoil.x * UnityEngine.Random.Range(-1f, 1f);
            // Horizontal direction may take either sign. Vertical magnitude is scaled by 0.5 to
            // 1.5, then negated.
            _recoildDirection.y = -maxRecoil.y * UnityEngine.Random.Range(0.5f, 1.5f);
        }

        public void OnAccuracyDataSetChanged(AccuracyDataSet data)
        {
            _accuracyData = data;
        }

        private void UpdateWander(float delta)
        {
            _wanderCurTimeMs.x += delta;
            if (_wanderCurTimeMs.x > _wanderTimeMs.x)
            {
                _wanderCurTimeMs.x = 0;
                // Range(1,10)+1 gives 2 to 11, so the amplitude is 0.2 to 1.1 times the maximum.
                // With a maximum of 2 that is 0.4 to 2.2, later scaled by 0.05 per frame.
                _wanderDesiredDelta.x = (UnityEngine.Random.Range(1f, 10f) + 1) * _wanderMaxDelta.x / 10;
            }
            // One full sine cycle runs per wander period, so the offset rises and falls back
            // within each cycle.
            float angle = _wanderCurTimeMs.x / _wanderTimeMs.x * 360;
            float factor = Mathf.Sin(angle * Mathf.Deg2Rad);
            _wanderCurDelta.x = factor * _wanderDesiredDelta.x * 0.05f;

            _wanderCurTimeMs.y += delta;
            if (_wanderCurTimeMs.y > _wanderTimeMs.y)
            {
                _wanderCurTimeMs.y = 0;
                _wanderDesiredDelta.y = (UnityEngine.Random.Range(1f, 10f) + 1) * _wanderMaxDelta.y / 10;
            }
            angle = _wanderCurTimeMs.y / _wanderTimeMs.y * 360;
            factor = Mathf.Sin(angle * Mathf.Deg2Rad);
            _wanderCurDelta.y = factor * _wanderDesiredDelta.y * 0.05f;
        }

        private void UpdateRecoil(float deltaTime)
        {
            if (_accuracyData == null) return;
            float x = 0, y = 0;

            if (_recoils.Count > 0)
            {
                foreach (var r in _recoils)
                {
                    // Lifetime is capped so it lands exactly on shotInterval before growing past
                    // it. Example: interval 0.1, lifetime 0.08, delta 0.05 gives 0.1, not 0.13.
                    r.lifeTime += (r.lifeTime < _currentWeapon.shotInterval) ? 
                        Mathf.Min(deltaTime, (_currentWeapon.shotInterval - r.lifeTime)) : 
                        deltaTime;

                    x += r.startX + _recoildDirection.x * _currentWeapon.recoilCurve.Evaluate(r.lifeTime / _currentWeapon.shotInterval);
                    y += r.startY + _recoildDirection.y * _currentWeapon.recoilCurve.Evaluate(r.lifeTime / _currentWeapon.shotInterval);
                }

                x /= _recoils.Count;
                y /= _recoils.Count;

                x = Mathf.Clamp(x, -_accuracyData.recoil_horizontal_max, _accuracyData.recoil_horizontal_max);
                // The vertical value is clamped by magnitude and keeps its sign.
                y = Mathf.Sign(y) * Mathf.Clamp(Mathf.Abs(y), 0, _accuracyData.recoil_vertical_max);
                
                _recoilEndSpeed = 0;

                // An unchanged vertical value is pulled toward zero instead.
                if (y == _recoilAccumY)
                {
                    y = Mathf.Lerp(_recoilAccumY, 0, deltaTime);
                }
            }
            else
            {
                // With no live shots, the decay speed eases toward recoil_dec_per_sec times the
                // fire-rate coefficient.
                _recoilEndSpeed = Mathf.Lerp(_recoilEndSpeed, _accuracyData.recoil_dec_per_sec * _currentWeapon.fireRateUpgradeCoeff, deltaTime);

                x = Mathf.Lerp(_recoilAccumX, 0, deltaTime * _recoilEndSpeed);
                y = Mathf.Lerp(_recoilAccumY, 0, deltaTime * _recoilEndSpeed);
            }

            // Only the change since last frame is rotated in, because the accumulators hold what
            // was already applied.
            Vector2 delta = new Vector2(x - _recoilAccumX, y - _recoilAccumY);
            if (delta.sqrMagnitude > 0)
            {
                RotateLookDirection(delta.x, delta.y);
            }

            _recoilAccumX = x;
            _recoilAccumY = y;
            // A shot is dropped once its normalized lifetime reaches the time of the recoil
            // curve's last key.
            _recoils.RemoveAll(p => p.lifeTime / _currentWeapon.shotInterval >= 
                _currentWeapon.recoilCurve.keys[_currentWeapon.recoilCurve.length - 1].time);
        }

        private void RotateLookDirection(float x, float y)
        {
            // x yaws about world up; y pitches about the horizontal axis perpendicular to the look
            // direction.
            lookOrientation = Quaternion.AngleAxis(x, Vector3.up) *
                        Quaternion.AngleAxis(y, Vector3.Cross(Vector3.up, lookDirection)) *
                        _lookOrientation;
        }
    }
}
