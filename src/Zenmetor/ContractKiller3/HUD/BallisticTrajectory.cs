using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// The arc a thrown grenade would fly, drawn from the hand: the points of a throw with the given
	/// start velocity under gravity, until it falls below where it started.
	/// </summary>
	public class BallisticTrajectory : MonoBehaviour
	{
		const string PREFAB_FOLDER = "HUD/Prefabs/";
		const int MAX_POINTS = 30;
		const float POINT_TIME = 0.05f;

		static readonly Vector3 GRAVITY = new Vector3(0f, -9.81f, 0f);

		readonly List<Vector3> _points = new List<Vector3>();

		public static BallisticTrajectory Load(string prefabName)
		{
			GameObject go = Utils.LoadAndInstantiate(PREFAB_FOLDER + prefabName);
			if (go == null)
				go = new GameObject(prefabName);

			BallisticTrajectory trajectory = go.GetComponent<BallisticTrajectory>();
			return trajectory != null ? trajectory : go.AddComponent<BallisticTrajectory>();
		}

		public bool IsActive()
		{
			return gameObject.activeSelf;
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void UpdateTrajectory(Vector3 start, Vector3 velocity)
		{
			_points.Clear();
			for (int i = 0; i < MAX_POINTS; ++i)
			{
				float t = i * POINT_TIME;
				Vector3 point = start + velocity * t + GRAVITY * (0.5f * t * t);
				_points.Add(point);
				if (i > 0 && point.y < start.y)
					break;
			}
		}
	}
}
