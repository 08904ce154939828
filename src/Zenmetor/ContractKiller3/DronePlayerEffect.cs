/*
 * Flies a trail object from its spawn point to a unit's aim point along a wobbling path. It then
 * fades the trail colour out, calls the finish callback and destroys itself. Setup must run before
 * the first Update, because Update reads the unit and later invokes the callback. Start picks
 * per-instance wobble frequencies and amplitudes, and every frame writes col into the
 * TrailRenderer material.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class DronePlayerEffect : MonoBehaviour
    {
        public float Speed = 2f;
        public float FadeSpeed = 1f;
        public Color col;

        private Unit _player;
        private Action _onFinish;
        private Vector3 _initialDir;
        private float _timePassed = 0;
        private bool moveFinished = false;

        private Vector4 rand;

        public void Setup(Vector3 initialDir, Unit player, Action onFinish)
        {
            _onFinish = onFinish;
            _player = player;
            _initialDir = initialDir;
            moveFinished = false;
        }

        void Start()
        {
            // x and y are wobble frequencies in the 0.5 to 1.5 range, and z and w are the side and
            // up amplitudes in the 0.3 to 1.2 range.
            rand = Vector4.one;
            rand.x = UnityEngine.Random.Range(0.5f, 1.5f);
            rand.y = UnityEngine.Random.Range(0.5f, 1.5f);
            rand.z = UnityEngine.Random.Range(0.3f, 1.2f);
            rand.w = UnityEngine.Random.Range(0.3f, 1.2f);
        }

        void Update()
        {
            _timePassed += Time.deltaTime;

            Vector3 dir = _player.aimPoint - transform.position;
            Vector3 rightVector = Quaternion.LookRotation(dir.normalized) * Vector3.left;
            Vector3 upVector = Quaternion.LookRotation(dir.normalized) * Vector3.up;

            if (moveFinished)
            {
                // Alpha drops by FadeSpeed per second, so a fully opaque trail at FadeSpeed 1
                // takes one second to vanish.
                col.a = Mathf.Clamp01(col.a - FadeSpeed*Time.deltaTime);
                if (col.a <= 0)
                {
                    _onFinish();
                    Destroy(this.gameObject);
                }
            }
            else
            {
                // Arrival is when less than one frame's step remains, for example 0.03 units left
                // at Speed 2 and 60 fps (a step of about 0.033); the drone then snaps to the aim
                // point.
                if (dir.magnitude - Speed*Time.deltaTime > 0)
                {
                    Vector3 nextPos = Mathf.Sin(Time.time * rand.x) * rightVector * rand.z + Mathf.Sin(Time.time * rand.y) * upVector * rand.w + dir.normalized;
                    nextPos = nextPos.normalized;
                    // Lerp clamps _timePassed to 0..1, so the drone leaves along twice the initial
                    // direction and blends fully into the wobbling heading after one second.
                    nextPos = Vector3.Lerp(_initialDir*2, nextPos, _timePassed);
                    
                    transform.position += nextPos * Speed * Time.deltaTime;
                }
                else
                {
                    moveFinished = true;
                    transform.position = _player.aimPoint;
                }
            }

            TrailRenderer tr = this.GetComponent<TrailRenderer>();
            tr.material.SetColor("_Color", col);

        }
    }
}
