/*
 * Rebinds skinned meshes from one hierarchy onto the bones of another, matching bones by name.
 * GetBonesMap walks the source object, including inactive children and the object itself, and
 * builds a name-to-Transform map. ReplaceBones then takes every SkinnedMeshRenderer under the
 * target, moves it under the source object, and swaps each of its bones and its root bone for the
 * same-named transform from that map. The map is expected to come from GetBonesMap on the same
 * source object, and every bone name the renderers use must be present in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public static class BonesReplacer
    {
        public static void ReplaceBones(GameObject targetObject, GameObject sourceObject, Dictionary<string, Transform> bonesHash)
        {
            var skinsArray = targetObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            foreach (var skin in skinsArray)
            {
                // A renderer without a root bone passes an empty name, which later sets its root
                // bone to null instead of doing a lookup.
                ReplaceBones(skin, sourceObject, bonesHash, skin.rootBone != null ? skin.rootBone.name : String.Empty);
            }
        }

        public static Dictionary<string, Transform> GetBonesMap(GameObject sourceObject)
        {
            var bonesArray = sourceObject.transform.GetComponentsInChildren<Transform>(true).ToList();
            var parentBonesHash = new Dictionary<string, Transform>();

            bonesArray.ForEach(bone =>
            {
                // When names repeat, the first transform found in the depth-first order of
                // GetComponentsInChildren is kept and later ones are ignored.
                if (!parentBonesHash.ContainsKey(bone.name))
                {
                    parentBonesHash.Add(bone.name, bone);
                }
            });

            return parentBonesHash;
        }

        /// <summary>
        /// Checks the given transform first, then searches all of its descendants (inactive ones
        /// too) and returns the first one whose name matches, or null.
        /// </summary>
        static Transform FindTransform(Transform parent, string name)
        {
            if (parent.name == name)
            {
                return parent;
            }

            Transform[] children = parent.GetComponentsInChildren<Transform>(true);
            foreach (Transform child in children)
            {
                if (child.name == name)
                {
                    return child;
                }
            }
            return null;
        }

        static void ReplaceBones(SkinnedMeshRenderer targetSkin, GameObject sourceObject, Dictionary<string, Transform> bonesHash, string rootBoneName)
        {
            // The renderer is reparented before its bones change, so it moves with the source
            // hierarchy.
            targetSkin.transform.parent = sourceObject.transform;
            int targetBonesCount = targetSkin.bones.Length;
            var targetBones = new Transform[targetBonesCount];
            for (int index = 0; index < targetBonesCount; index++)
            {
                Transform bone = targetSkin.bones[index];
                // Null slots stay null in the new array, so every other bone keeps its index and
                // the mesh's bone weights still point at the right slot.
                if (bone == null)
                {
                    continue;
                }
                // A name missing from the map throws KeyNotFoundException; by then the renderer
                // has already been reparented, but its bones have not been replaced.
                var t = bonesHash[bone.name];
                targetBones[index] = t;
            }

            targetSkin.bones = targetBones;
            Transform bone2 = rootBoneName.Length > 0 ? bonesHash[rootBoneName] : null;
            targetSkin.rootBone = bone2;
        }
    }
}
