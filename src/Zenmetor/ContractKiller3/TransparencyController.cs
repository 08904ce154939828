/*
 * Fades chosen materials of an object by the camera's distance to a target transform, swapping
 * between an opaque and a transparent shader. Awake fills in missing shaders by name, and Start
 * squares the distance limits. Init must be called to clone the matching materials and reset them
 * to fully opaque; until then Update only sets the alpha on empty lists. Update finds the main
 * camera on its first frame and computes alpha on later ones.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TransparencyController : MonoBehaviour
    {
        public Transform TargetTransform;
        public float MinDistance;
        public Shader shaderOpaque;
        public Shader shaderTransparent;
		
        public List<Material> Materials = new List<Material>();	//materials, that changes transparency mode
        public List<Material> AlwaysTransparentMaterials = new List<Material>();
		
        public float MaxDistance = 1f;

        private Camera _camera;
        private float _minDistanceSqr;
        private float _maxDistanceSqr;

        private List<Material> _clonedOpaqueMats = new List<Material>();
        private List<Material> _clonedTransparentMats = new List<Material>();

        public float Alpha { get; private set; }

        public void Init()
        {
            CloneMaterials();
            ClearEffect();
        }

        private void Awake()
        {
            if (shaderOpaque == null)
            {
                shaderOpaque = Shader.Find("CK3/Bumped Specular with RealLights");
            }
            if (shaderTransparent == null)
            {
                shaderTransparent = Shader.Find("CK3/Bumped Specular Transparent with RealLights");
            }
        }

        private void Start()
        {
            _minDistanceSqr = MinDistance*MinDistance;
            _maxDistanceSqr = MaxDistance*MaxDistance;
        }

        private void CloneMaterials()
        {
            Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; ++i)
            {
                for (int j = 0; j < renderers[i].sharedMaterials.Length; ++j)
                {
                    // Matching is by name substring, so a renderer material whose name contains a
                    // listed material's name matches, and one material can land in both lists.
                    if (Materials.Find(mat => renderers[i].sharedMaterials[j].name.Contains(mat.name)) != null)
                    {
                        // Reading materials rather than sharedMaterials gives per-renderer copies,
                        // so the fade does not alter the shared assets.
                        _clonedOpaqueMats.Add(renderers[i].materials[j]);
                    }
                    if (AlwaysTransparentMaterials.Find(mat => renderers[i].sharedMaterials[j].name.Contains(mat.name)) != null)
                    {
                        _clonedTransparentMats.Add(renderers[i].materials[j]);
                    }
                }
            }
        }

        public void ClearEffect()
        {
            SetupMaterial(1);
        }

        private void SetupMaterial(float alpha)
        {
            Alpha = alpha;

            foreach (Material mat in _clonedOpaqueMats)
            {
                // Above 0.99 the opaque shader is used and below it the transparent one; at
                // exactly 0.99 the current shader is kept.
                if (alpha > 0.99f && mat.shader != shaderOpaque)
                {
                    mat.shader = shaderOpaque;
                }

                if (alpha < 0.99f && mat.shader != shaderTransparent)
                {
                    mat.shader = shaderTransparent;
                }
                mat.SetFloat("_Alpha", alpha);
            }

            foreach (Material mat in _clonedTransparentMats)
            {
                mat.SetFloat("_Alpha", alpha);
            }
        }

        private void Update()
        {
            if (_camera == null)
            {
                _camera = Camera.main; 
            }
            else
            {
                float distance = (TargetTransform.position - _camera.transform.position).sqrMagnitude;
                float alpha = 1f;
                // Closer than MinDistance the materials are fully transparent, and beyond
                // MaxDistance they are fully opaque.
                if (distance < _minDistanceSqr)
                {
                    alpha = 0;
                }
                else
                {
                    if (distance < _maxDistanceSqr)
                    {
                        // Alpha is linear in squared distance: with MinDistance 1 and MaxDistance
                        // 2, a distance of 1.5 gives (2.25 - 1) / (4 - 1), about 0.42.
                        alpha = (distance - _minDistanceSqr) / (_maxDistanceSqr - _minDistanceSqr);
                    }
                }

                SetupMaterial(alpha);
            }
        }
    }
}
