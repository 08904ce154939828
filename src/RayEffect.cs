/*
 * Abstract component with a Length field; subclasses must implement a readable and writable
 * Visible flag.
 */
using UnityEngine;

[ExecuteInEditMode]
public abstract class RayEffect : MonoBehaviour
{
	public float Length;

	public abstract bool Visible
	{
		get;
		set;
	}
}
