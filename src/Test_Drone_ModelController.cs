/*
 * Test harness for drone models. At Start it gathers the drone model, drone weapon and enemy drone
 * node components from every active scene object. Each frame it applies any pending state change
 * to all collected models and drives this object from the keyboard. The object orbits and moves
 * around the world origin, always faces it, and Space makes every collected weapon fire.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Drone;
using Zenmetor.Actor;

public class Test_Drone_ModelController : MonoBehaviour
{
	private List<IDroneWeapon> _dronesWeaponsController = new List<IDroneWeapon> ();
	private List<IDroneModel> _dronesController = new List<IDroneModel> ();

	#region test settings
	private List<EnemyDroneNode> _droneNodes = new List<EnemyDroneNode> ();

	public DestructibleActor TargetActor;

	private DroneModelStates _requestedState;
	private bool _isChangeStateRequested = false;
	private bool _isRotating = false;
	private float _lastShotTimeStamp = 0;
	

	#region temporary
	private float _targetingFixedTime = 5.0f;
	private float _prepareShootingFixedTime = 1.0f;
	#endregion
	#endregion
	

	private void Awake ()
	{
		// Initialises the sound manager before Start collects the drones.
		Zenmetor.SoundManager.SoundManager.Init();
	}


	private void Start ()
	{
		// Only active objects are returned, so drones activated later are not picked up.
		GameObject[] allObjects = FindObjectsOfType (typeof(GameObject)) as GameObject[];
		foreach (GameObject currentObject in allObjects) {
			var droneModel = currentObject.GetComponent (typeof(IDroneModel)) as IDroneModel;
            if (droneModel != null)
			{
				_dronesController.Add (droneModel);
			}

            var droneWeapon = currentObject.GetComponent(typeof(IDroneWeapon)) as IDroneWeapon;
            if (droneWeapon != null)
			{
				_dronesWeaponsController.Add (droneWeapon);
			}

			var droneNode = currentObject.GetComponent (typeof(EnemyDroneNode)) as EnemyDroneNode;
            if (droneNode != null)
			{
				_droneNodes.Add (droneNode);
			}
		}
	}


	private void Update ()
	{
		if (_isChangeStateRequested)
		{
			// Cleared before dispatch so each request is applied once.
			_isChangeStateRequested = false;

			switch(_requestedState)
			{
			case DroneModelStates.Sleep:
				foreach (var contr in _dronesController)
				{
					contr.StartSleep();
				}
				break;

			case DroneModelStates.Idle:
				foreach (var contr in _dronesController)
				{
					contr.StartIdle();
				}
				break;

			case DroneModelStates.ShootingHard:
				foreach (var contr in _dronesController)
				{
				// Copy of the loop variable so each callback captures its own model rather than
				// one shared loop variable.
				IDroneModel contr1 = contr;
				contr.StartFiring(() => contr1.StopFiring(), false);
				}
				break;

			case DroneModelStates.Dead:
				foreach (var contr in _dronesController)
				{
					contr.StartDeath();
				}
				break;
			}
		}
		//do smth on pressed keys
		var pos = transform.position;
		// The else-if chain handles one key per frame, checked in the order D, A, W, S, Space.
		if (Input.GetKey(KeyCode.D))
		{
			// Orbits the world origin around the vertical axis at 45 degrees per second; A turns
			// the other way.
			transform.RotateAround(Vector3.zero, Vector3.up, 45.0f * Time.deltaTime);
		}
		else if (Input.GetKey(KeyCode.A))
		{
			transform.RotateAround(Vector3.zero, Vector3.up, -45.0f * Time.deltaTime);
		}
		else if (Input.GetKey(KeyCode.W))
		{
			// Moves up at 2 units per second; S moves down at the same rate.
			pos.y += 2.0f * Time.deltaTime;
			transform.position = pos;
		}
		else if (Input.GetKey(KeyCode.S))
		{
			pos.y -= 2.0f * Time.deltaTime;
			transform.position = pos;
		} 
		else if (Input.GetKey(KeyCode.Space))
		{
			foreach (var contr in _dronesWeaponsController)
			{
				contr.MakeShot(-contr.transform.up, 1.0f);
			}
		}
		// Re-aims at the origin after any move so the view stays centred on it.
		transform.LookAt(Vector3.zero);


	}

	/// <summary>
	/// Spawns a small sphere that flies from a child transform whose name contains Weapon. When
	/// none matches, it uses the last transform found; GetComponentsInChildren includes the root,
	/// so that list always has an element. The sphere is destroyed after 3 seconds.
	/// </summary>
	private void MakeShot(IDroneModel model)
	{
		var testedDrone = model as MonoBehaviour;
		if (testedDrone == null)
		{
			Debug.LogError("can't test shooting on non-MonoBehaviour model");
			return;
		}

		var transforms = new List<Transform>(testedDrone.gameObject.GetComponentsInChildren<Transform>());
		var bulletOrigin = transforms.Find(tr => tr.name.Contains("Weapon"));
		if (bulletOrigin == null)
		{
			bulletOrigin = transforms[transforms.Count - 1];
		}

		var bullet = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		bullet.transform.localScale = 0.06f * Vector3.one;
		bullet.transform.position = bulletOrigin.position;
		bullet.transform.rotation = bulletOrigin.rotation;
		bullet.AddComponent<Rigidbody>();
		bullet.rigidbody.AddForce(150.0f * bullet.transform.forward);
		GameObject.Destroy(bullet, 3.0f);
	}
}
