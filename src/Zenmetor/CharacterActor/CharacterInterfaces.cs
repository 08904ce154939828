using UnityEngine;

namespace Zenmetor.CharacterActor
{
	/// <summary>
	/// Builds walkable paths between points.
	/// </summary>
	public interface INavigation
	{
		/// <summary>
		/// The path through the given corners, first to last; with useNavMesh false the corners are
		/// joined by straight lines.
		/// </summary>
		Vector3[] CalculatePath(Vector3[] corners, bool useNavMesh);
	}

	/// <summary>
	/// An actor with a display name (a localization id).
	/// </summary>
	public interface IActorWithName
	{
		string NameLid { get; }
	}
}
