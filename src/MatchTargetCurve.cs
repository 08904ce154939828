/*
 * Asset holding curves and values for a matched move; AnimatorCurveTarget loads it by animation
 * name and reads its two curves and timeLength.
 */
using UnityEngine;

public class MatchTargetCurve : ScriptableObject
{
    public AnimationCurve curveTransition;
    public AnimationCurve curveRotation;
    public float requiredRotationAngle;
    public float timeLength = 1.0f;
    public float requiredDistanceToCover = 1.0f;
}
