/*
 * Writes the serialized _cameraMatrix into DecalMaterial's _ProjectionMatrix property once, when
 * the component starts.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ProjectiveDecal : MonoBehaviour
{
	[SerializeField]
	private Matrix4x4 _cameraMatrix;
	public Camera DecalCamera;
	public Material DecalMaterial;

	// Use this for initialization
	public void Start()
	{
		DecalMaterial.SetMatrix("_ProjectionMatrix", _cameraMatrix);
	}
}
