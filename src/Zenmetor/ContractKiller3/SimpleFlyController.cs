/*
 * Flies the object from keyboard and mouse input each frame. Update first reads WASD into a planar
 * direction and the right-button mouse drag into a screen delta, then moves along the object's
 * forward and right axes scaled by speed and frame time, then turns the forward vector about a
 * horizontal axis and world up.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This is a very simple fly camera control that by applying
    /// kinematics in the Update function manages to avoid
    /// weird acceleration artifacts the were happening before
    /// as well as dynamic batching issues that were happening when
    /// using rigidbodies.
    /// </summary>
    public class SimpleFlyController : MonoBehaviour
    {
        public float MoveSpeed = 10f;
        public float RotationSpeed = 10f;
        public bool UseStaticBatching = true;

        /// <summary>
        /// Opposing keys cancel; W with D gives (1,1), whose length √2 makes diagonal moves faster.
        /// </summary>
        private Dictionary<KeyCode, Vector2> Movements = new Dictionary<KeyCode, Vector2>
        {
            {KeyCode.W, new Vector2(0f, 1f)},
            {KeyCode.A, new Vector2(-1f, 0f)},
            {KeyCode.S, new Vector2(0f, -1f)},
            {KeyCode.D, new Vector2(1f, 0f)}
        };

        private Vector2 _movementDelta;
        private Vector3 _orientationDelta;
        private Vector3 _lastFrameMousePos;

        void Start()
        {
        }

        void Update()
        {
            UpdateMovementFromInput();
            UpdateRotationFromInput();

            ApplyMovement();
            ApplyRotation();
        }

        /// <summary>
        /// FindObjectsOfType returns base objects, so each is cast to T.
        /// </summary>
        static IEnumerable<T> ObjectsOfType<T>() where T : Component
        {
            foreach (var obj in FindObjectsOfType(typeof(T)))
            {
                yield return (T)obj;
            }
        }

        private void DestroyAllCamerasExceptSelf()
        {
            foreach (Camera camera in ObjectsOfType<Camera>())
            {
                // Every camera but the one on this object is destroyed.
                if (camera != this.camera)
                    Destroy(camera);
            }
        }

        private void DestroyAllGamePlayObjects()
        {
            foreach (GameplayTestController obj in ObjectsOfType<GameplayTestController>())
            {
                Destroy(obj.gameObject);
            }
        }

        private void StaticBatchRoom()
        {
            // If no Room exists the as cast gives null and the next line throws.
            var room = FindObjectOfType(typeof(Room)) as Room;
            StaticBatchingUtility.Combine(room.gameObject);
        }


        private void UpdateMovementFromInput()
        {
            // Reset each frame so released keys stop movement.
            _movementDelta = Vector2.zero;

            foreach (var kvp in Movements)
            {
                if (Input.GetKey(kvp.Key))
                    _movementDelta += kvp.Value;
            }
        }

        private void UpdateRotationFromInput()
        {
            // Assigning a Vector2 zeroes x and y, and z is 0 as well.
            _orientationDelta = Vector2.zero;

            // Recording the position on the press frame makes the first drag delta zero.
            if (Input.GetMouseButtonDown(1))
            {
                _lastFrameMousePos = Input.mousePosition;
            }

            if (Input.GetMouseButton(1))
            {
                var mousePos = Input.mousePosition;
                // Delta is in screen pixels since the previous frame.
                _orientationDelta = mousePos - _lastFrameMousePos;
                _lastFrameMousePos = mousePos;
            }
        }

        private void ApplyMovement()
        {
            // MoveSpeed 10 over a 0.02 s frame moves 0.2 units per axis step.
            float adjustedMoveSpeed = Time.deltaTime*MoveSpeed;

            transform.position += adjustedMoveSpeed*_movementDelta.y*transform.forward;
            transform.position += adjustedMoveSpeed*_movementDelta.x*transform.right;
        }

        private void ApplyRotation()
        {
            // Cross of forward and world up gives a horizontal axis perpendicular to the view,
            // used for pitch.
            Vector3 localRightDir = Vector3.Cross(transform.forward, Vector3.up);

            // Pixels are scaled by π/180 and RotationSpeed; a 10-pixel drag at speed 10 gives
            // about 1.75, which AngleAxis takes as degrees.
            float xRot = _orientationDelta.y*(Mathf.PI/180f)*RotationSpeed;
            float yRot = _orientationDelta.x*(Mathf.PI/180f)*RotationSpeed;

            // Pitch is applied first, then yaw about world up, and only the forward direction is
            // set.
            transform.forward = Quaternion.AngleAxis(yRot, Vector3.up)*Quaternion.AngleAxis(xRot, localRightDir)*transform.forward;
        }
    }
}
