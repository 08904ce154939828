/*
 * Sorts every renderer under this object, inactive ones included, by whether its shared material's
 * shader name mentions distortion. Matching renderers go to the distortion layer and get this
 * component, and the rest go to Default and lose it. A particle system on the object sets a static
 * flag while it is alive and playing.
 */
using UnityEngine;

public class DistortionObject : MonoBehaviour {

    public static bool DistortionParticleAlive = false;

	// Use this for initialization
	void Start () {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);

        foreach(Renderer renderer in renderers)
        {
            // The shader's string form is compared case-insensitively; a renderer with no shared
            // material takes the else branch.
            if (renderer.sharedMaterial && renderer.sharedMaterial.shader.ToString().ToLower().Contains("distortion"))
            {
                renderer.gameObject.layer = LayerMask.NameToLayer("distortion");
                if (renderer.gameObject.GetComponent<DistortionObject>() == null)
                {
                    renderer.gameObject.AddComponent<DistortionObject>();
                }
            }
            else
            {
                renderer.gameObject.layer = LayerMask.NameToLayer("Default");
                DistortionObject obj = renderer.gameObject.GetComponent<DistortionObject>();
                if (obj)
                {
                    Object.Destroy(obj);
                }
            }
        }
	}
	
	// Update is called once per frame
	void Update () {
        ParticleSystem system = gameObject.GetComponent<ParticleSystem>();
        if (system != null && system.IsAlive() && system.isPlaying)
        {
            // Nothing in this class sets the flag back to false.
            DistortionParticleAlive = true;
        }
	}
}
