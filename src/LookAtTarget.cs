/*
 * Turns this object every frame to face Target, in edit mode as well as play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LookAtTarget : MonoBehaviour
{
    public Transform Target;

    void Start()
    {
        
    }

    void Update()
    {
        transform.LookAt(Target);
    }
}
