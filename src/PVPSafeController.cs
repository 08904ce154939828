/*
 * Holds inspector-set references and timings for an explosion, sparks and crystal-fall sequence:
 * effect prefabs, their start times and anchor transforms, fade and time-scale curves, camera
 * anchors and three crystal packs. Its own methods only toggle objects. Awake deactivates every
 * object in objectHidedOnStart, EnableSafe(true) turns them back on, and EnableCrystalPack
 * activates the pack matching a size.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVPSafeController : MonoBehaviour
{
    public Animation animationObject;
    public GameObject safeExplosionEffect;
    public GameObject sparksEffect;             
    public GameObject crystalFallEffect;       
    public Color fadeEffectColor;
    public AnimationCurve fadeCurve;
    public AnimationCurve timeScaleCurve;

    public float timeToStartExplosionEffect;
    public Transform explosionEffectDummy;

    public float timeToStartSparksEffect;
    public Transform sparksEffectDummy;

    public float timeToStartCrystalFallEffect;
    public Transform crystalFallEffectDummy;

    public float finishTimeToFadeToBlack;

    public Transform cameratDummy;
    public Transform cameraFOVDummy;

    public enum CrystalPackSize
    { 
        small,
        middle,
        huge
    }

    public GameObject		smallCrystalPack;
    public GameObject		middleCrystalPack;  
    public GameObject		hugeCrystalPack;

    public List<GameObject> objectHidedOnStart = new List<GameObject>();

    void Awake()
    {
        EnableSafe(false);
    }

    public void EnableSafe(bool enable)
    {
        for(int i = 0; i < objectHidedOnStart.Count; i++)
        {
            objectHidedOnStart[i].gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Only activates. Nothing here turns a pack off again, so calling this for two sizes leaves
    /// both packs shown.
    /// </summary>
    public void EnableCrystalPack(CrystalPackSize size)
    {
        switch(size)
        {
            case CrystalPackSize.small: smallCrystalPack.SetActive(true); break;
            case CrystalPackSize.middle: middleCrystalPack.SetActive(true); break;
            case CrystalPackSize.huge: hugeCrystalPack.SetActive(true); break;
        }
    }
}
