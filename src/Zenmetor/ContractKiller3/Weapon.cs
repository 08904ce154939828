using UnityEngine;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A weapon as a component of the scene. The owner is the actor (or game object) that carries it.
	/// </summary>
	public class Weapon : MonoBehaviour, IWeapon
	{
		[SerializeField]
		float _impactForceFactor = 1f;

		public object owner { get; set; }

		public float impactForceFactor
		{
			get { return _impactForceFactor; }
		}

		public virtual bool isCorpseGenerated
		{
			get { return true; }
		}

		protected virtual void Awake()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void Update()
		{
		}

		protected virtual void OnDestroy()
		{
		}
	}
}
