using UnityEngine;

namespace Zenmetor.Shapes
{
	/// <summary>
	/// Where a character looks.
	/// </summary>
	public interface ILookingBehaviour
	{
		Quaternion lookOrientation { get; set; }
	}

	public interface IActorLooking
	{
		ILookingBehaviour lookingBehaviour { get; }
	}
}
