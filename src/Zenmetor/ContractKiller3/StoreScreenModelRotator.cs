/*
 * Shows a store model that can be spun by dragging, keeps spinning with inertia after release, and
 * can turn itself smoothly to a set angle. Init loads a prefab, moves the children of its rotation
 * pivot under RotationPivot and those of its "StaticPivot" child under StaticPivot, then destroys
 * the emptied root. OnPress and OnDrag record touch state, and Update applies the spin only while
 * nothing is pressed. They share _lastTouchSign and _lastRotateSpeed, so a drag sets the direction
 * and speed the model keeps after release.
 */
using Zenmetor.UIAnimation;
using UnityEngine;
using System.Linq;

namespace Zenmetor.ContractKiller3
{
	public class StoreScreenModelRotator : MonoBehaviour
	{
		/// <summary>
		/// Holds the moving model parts; Clear destroys its children on every Init.
		/// </summary>
		public Transform RotationPivot;
		public Transform StaticPivot;

		public float DragRotateSpeedY = 1.0f;
		public float DragRotateSpeedX = 1.0f;
		/// <summary>
		/// Cap in degrees per second for drag rotation, scaled by Time.deltaTime in OnDrag.
		/// </summary>
		public float MaxDragRotateSpeedX = 12.0f;

		public bool AutorotationEnabled = true;
		/// <summary>
		/// Factor on Time.deltaTime for the per-frame Lerp toward _autorotationAngle.
		/// </summary>
		public float AutorotationDamping = 3.0f;

		public float RightPanelWidth;

        public UIAnimation.UIAnimation ShowAnimation;

		private float _autoRotateSpeed;
		private float _stopAcceleration;

		private bool _pressed;
		private float _lastRotateSpeed;
		private float _lastTouchSign;
		private float _lastTouchTime;

		private bool _autorotation;
		/// <summary>
		/// Target local rotation; Update keeps easing toward it while _autorotation is true.
		/// </summary>
		private Quaternion _autorotationAngle;

		private void Awake()
		{
			_autoRotateSpeed = Model.RefUtils.GetFloat(Env.play.reference, "store_auto_rotate_speed");
			_stopAcceleration = Model.RefUtils.GetFloat(Env.play.reference, "store_stop_acceleration_speed");

			_pressed = false;

			// Fits this object to the screen area left of the right panel: with a width of 1024
			// and a panel of 300, x scale becomes 724 and x position 362.
			var width = Utils.GetWidth() - RightPanelWidth;

            transform.localPosition = new Vector3(width / 2, transform.localPosition.y, transform.localPosition.z);
            transform.localScale = new Vector3(width, transform.localScale.y, transform.localScale.z);

			// Sign -1 with the reference speed makes the idle spin turn the model by negative
			// angles about Y until a drag changes it.
			_lastTouchSign = -1;
			_lastRotateSpeed = _autoRotateSpeed;

            ShowAnimation.SetSkipFrame(2);
		}

		private void ResetRotation()
		{
			RotationPivot.rotation = Quaternion.identity;
		}

		private void Update()
		{
			if (!_pressed)
			{
				// Eases the spin speed back toward the reference auto-rotate speed, at a rate of
				// _stopAcceleration per second.
				_lastRotateSpeed = Mathf.Lerp(_lastRotateSpeed, _autoRotateSpeed, _stopAcceleration * Time.deltaTime);

				if (float.IsNaN(_lastRotateSpeed))
				{
					_lastRotateSpeed = 0;
				}

				// The turn toward the target angle waits until the show animation has stopped or
				// passed 70% of its progress.
				if (_autorotation && (!ShowAnimation.isPlaying || ShowAnimation.factor > 0.7f))
				{
					RotationPivot.localRotation = Quaternion.Lerp(RotationPivot.localRotation, _autorotationAngle, Time.deltaTime * AutorotationDamping);
					// Autorotation ends once the remaining angle is no more than 0.01 degrees, and
					// the free spin resumes.
					_autorotation = Mathf.Abs(Quaternion.Angle(RotationPivot.localRotation, _autorotationAngle)) > 0.01f;
				}
				else
				{
					var angle = _lastTouchSign * _lastRotateSpeed * Time.deltaTime;
					RotationPivot.Rotate(Vector3.up, angle);
				}

				// Resets the pivot to identity if the rotation has turned into NaN.
				if (Utils.ContainsNaN(RotationPivot.rotation))
				{
					ResetRotation();
				}
			}
		}

		public void Init(string modelPath)
		{
			Init(modelPath, null);
		}

		/// <summary>
		/// The callback gets the freshly instantiated model before its children are moved, so
		/// changes it makes travel with them.
		/// </summary>
		public void Init(string modelPath, System.Action<GameObject> modificateModel)
		{
			// Removes the previous model's parts first, so only one model is ever shown.
			Clear();
            var modelGameObject = modelPath.LoadAndInstantiate();
			modificateModel.InvokeEvent(modelGameObject);
			if (modelGameObject == null)
			{
				return;
			}

			// ToArray takes a snapshot of the children, because reparenting them while iterating
			// the Transform directly would skip some.
			foreach (Transform container in GetRotationPivot(modelGameObject).Cast<Transform>().ToArray())
			{
				container.gameObject.PlaceUnder(RotationPivot);
			}
			var staticContainer = modelGameObject.transform.FindChild("StaticPivot");
			if (staticContainer != null)
			{
				foreach (Transform container in staticContainer.Cast<Transform>().ToArray())
				{
					container.gameObject.PlaceUnder(StaticPivot);
				}
			}

			// Only the emptied root is destroyed; the moved children now belong to the two pivots.
			Destroy(modelGameObject);

			ShowAnimation.ForcePlay();

			if (AutorotationEnabled)
			{
				// Each newly shown model turns to 180 degrees about Y.
				SetAutorotation(new Vector3(0, 180f, 0));
			}
		}

		public void Clear()
		{
			RotationPivot.DestroyChildren();
			StaticPivot.DestroyChildren();
		}

		private void OnPress(bool isPressed)
		{
			_pressed = isPressed;
			if (_pressed)
			{
				// Each press restarts the timing used by OnDrag to measure speed.
				_lastTouchTime = Time.time;
				_lastRotateSpeed = _autoRotateSpeed;
			}
		}

		private void OnDrag(Vector2 delta)
		{
			_autorotation = false;
			// Dragging right (positive x) gives a negative turn.
			_lastTouchSign = -Mathf.Sign(delta.x);
			var angle = Mathf.Abs(delta.x * DragRotateSpeedX);
			// With DragRotateSpeedX 1, delta.x 5, MaxDragRotateSpeedX 12 and deltaTime 0.02, angle
			// 5 is clamped to 0.24 degrees.
			angle = Mathf.Clamp(angle, 0, MaxDragRotateSpeedX * Time.deltaTime);
			RotationPivot.Rotate(Vector3.up, _lastTouchSign * angle);
			if (Utils.ContainsNaN(RotationPivot.rotation))
			{
				ResetRotation();
			}
			// Degrees turned divided by seconds since the last touch event, capped at 100, is the
			// speed the spin keeps after release.
			_lastRotateSpeed = Mathf.Clamp(angle / (Time.time - _lastTouchTime), 0, 100.0f);
			_lastTouchTime = Time.time;
		}

		/// <summary>
		/// Uses a weapon model's pivot first, then a drone model's pivot, and falls back to the
		/// model's own transform.
		/// </summary>
		public Transform GetRotationPivot(GameObject modelGO)
		{
			var weapon = modelGO.GetComponent<StoreWeaponModel>();
            if (weapon != null)
            {
                return weapon.RotationPivot;
            }
            var drone = modelGO.GetComponent<StoreSupportDroneModel>();
            if (drone != null)
            {
                return drone.RotationPivot;
            }
            return modelGO.transform;
		}

		public void SetAutorotation(Vector3 angle)
		{
			_autorotationAngle = Quaternion.Euler(angle);
			_autorotation = true;
		}
	}
}
