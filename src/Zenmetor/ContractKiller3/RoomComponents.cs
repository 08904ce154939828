using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A light that casts the room's real-time shadow; its room keeps it lit.
	/// </summary>
	public class ShadowLight : MonoBehaviour
	{
	}

	/// <summary>
	/// A light that only draws a lens flare.
	/// </summary>
	public class LensEffect : MonoBehaviour
	{
	}

	/// <summary>
	/// Transparent glow geometry baked into a room; low-end quality removes it.
	/// </summary>
	public class StaticVolumetricGlow : MonoBehaviour
	{
	}

	/// <summary>
	/// Transparent glow that faces the camera; low-end quality removes it.
	/// </summary>
	public class DynamicVolumetricGlow : MonoBehaviour
	{
	}

	/// <summary>
	/// Moving room geometry (fans, flags...) that static batching must leave out.
	/// </summary>
	public class AnimatedGeometry : MonoBehaviour
	{
	}

	/// <summary>
	/// A car that can be shot to pieces; static batching leaves it out unless simple cars are used.
	/// </summary>
	public class DestructibleCar : MonoBehaviour
	{
	}

	/// <summary>
	/// Draws a room's nodes and links in the editor.
	/// </summary>
	public class RoomNodeVisualizer : MonoBehaviour
	{
	}

	/// <summary>
	/// The post-processing of a scene (bloom, colour grading). Several scenes may share one set of
	/// settings through SharedConfiguration.
	/// </summary>
	public class PostProcessConfiguration : MonoBehaviour
	{
		public PostProcessConfiguration SharedConfiguration;
	}
}
