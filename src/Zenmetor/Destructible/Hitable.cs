/*
 * Tags a game object with a surface type and the Destructible it belongs to, if any.
 */
using UnityEngine;
using Zenmetor.CharacterActor;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3;
using Zenmetor.Actor;
using Zenmetor.Shapes;

namespace Zenmetor.Destructible
{
public class Hitable : MonoBehaviour
{	
		public enum SurfaceType : int
		{
			Stone = 0,
			Flesh,
			Metal,
			Wood, 
			Custom1,
			Custom2,
			Custom3,
			Custom4,
			Custom5,
			Custom6,
			Custom7
		}

		public SurfaceType surfaceType;

		public Destructible destructible;

		private void OnEnable()
		{
			// Unity treats a destroyed or unassigned object as false; assigning null makes such a
			// reference a real C# null.
			if (!this.destructible) this.destructible = null;
		}
	}
}
