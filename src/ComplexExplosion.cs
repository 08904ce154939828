/*
 * Blows a prebuilt object apart by pushing each child Rigidbody with random force and spin, then
 * snaps the pieces back after a delay. Awake records each piece's local pose once. Explode moves
 * the object up to its grandparent and starts a timer coroutine. When the timer ends, Rewind
 * restores the poses and the parent and deactivates the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ComplexExplosion : MonoBehaviour
{
		private float _timeToHideAfterExplosion;

		public GameObject SpawnObject;

		private Rigidbody[] _rigidbodies;
		private Vector3[] _initialPositions;
		private Quaternion[] _initialRotations;

		private Transform _initialParent;

		public float ExplosionForce = 1000f;

		private void Awake ()
		{
				// The null check keeps the first recorded layout as the rest pose.
				if (_rigidbodies == null) {
						_rigidbodies = GetComponentsInChildren<Rigidbody> ();
						_initialPositions = new Vector3[_rigidbodies.Length];
						_initialRotations = new Quaternion[_rigidbodies.Length];
						for (int i = 0; i < _initialPositions.Length; i++) {
								_initialPositions [i] = _rigidbodies [i].transform.localPosition;
								_initialRotations [i] = _rigidbodies [i].transform.localRotation;
						}
				}
		}

		public void Explode (float timeToHide)
		{
				Explode (timeToHide, null);
		}

		public void Explode (float timeToHide, System.Action onFinish)
		{
				_timeToHideAfterExplosion = timeToHide;
				// A still-visible earlier explosion is rewound first, so the parent read below is
				// the original one, not the grandparent.
				if (gameObject.activeSelf && _initialParent != null) {
						Rewind ();
				}
				_initialParent = gameObject.transform.parent;
				// The object needs a parent here, since its parent's parent is read.
				gameObject.transform.parent = _initialParent.parent;
				gameObject.SetActive (true);

				if (SpawnObject != null) {
						Instantiate (SpawnObject, transform.position, transform.rotation);
				}

				foreach (Rigidbody child in _rigidbodies) {
						var dir = UnityEngine.Random.onUnitSphere;
						// Example: dir.y of -0.5 becomes 0.8, so every piece is pushed upward.
						dir.y = 0.3f + Mathf.Abs (dir.y);
						dir.Normalize ();
						child.AddForce (ExplosionForce * dir);
						child.AddTorque (ExplosionForce * UnityEngine.Random.onUnitSphere);
				}
				StartCoroutine (Hide (onFinish));
		}

		public void Rewind ()
		{
				for (int i = 0; i < _initialPositions.Length; i++) {
						_rigidbodies [i].transform.localPosition = _initialPositions [i];
						_rigidbodies [i].transform.localRotation = _initialRotations [i];
				}
				gameObject.transform.parent = _initialParent;
				gameObject.SetActive (false);
		}

		private IEnumerator Hide (Action onFinish)
		{
				yield return new WaitForSeconds (_timeToHideAfterExplosion);
				Rewind ();

				onFinish.InvokeEvent ();
		}

		private void Update ()
		{
		}
}
