/*
 * Makes the weapon's fading materials follow the transparency of either the player body or the
 * hands each frame. Init must run before Update does anything. Init loads the shaders, sorts the
 * weapon's materials, and finds the player's TransparencyController, the hands controller and the
 * weapon behaviour. Update reads Alpha from the body in third-person view and from the hands
 * otherwise, then applies it. ClearEffect forces full opacity.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PlayerWeaponTransparencyController : MonoBehaviour
	{
		private TransparencyController _player;
		private PlayerHandsTransparencyController _hands;
		private PlayerWeaponBehaviour _weaponBehaviour;

		private List<Material> _clonedMaterials = new List<Material>();
		private List<Material> _alwaysTransparentMaterials = new List<Material>();

		public Shader shaderOpaque;
		public Shader shaderTransparent;

		private bool _wasInited = false;

		public void Init()
		{
			if (shaderOpaque == null)
				shaderOpaque = Shader.Find("CK3/Bumped Specular with RealLights");
			if (shaderTransparent == null)
				shaderTransparent = Shader.Find("CK3/Bumped Specular Transparent with RealLights");
			CloneMaterials();
			_player = GameplayController.PlayerController.Protagonist.transform.GetComponent<TransparencyController>();
			_hands = GameplayController.PlayerController.PlayerCameraController.GetComponentInChildren<PlayerHandsTransparencyController>();
			_weaponBehaviour = GameplayController.PlayerController.Protagonist.weaponBehaviour as PlayerWeaponBehaviour;
			_wasInited = true;
		}

		private void CloneMaterials()
		{
			// Inactive children are included, so renderers that are currently hidden are set up
			// too.
			MeshRenderer[] renderers = gameObject.GetComponentsInChildren<MeshRenderer>(true);
			foreach (MeshRenderer renderer in renderers)
			{
				for (int i = 0; i < renderer.materials.Length; i++)
				{
					// Materials whose Queue tag contains "Transparent" are kept out of the fading
					// list, so their shaders are never swapped.
					if (renderer.materials[i].GetTag("Queue", false).Contains("Transparent"))
					{
						_alwaysTransparentMaterials.Add(renderer.materials[i]);
					}
					else
					{
						_clonedMaterials.Add(renderer.materials[i]);
					}
				}
			}
		}

        public void ClearEffect()
        {
            SetupMaterial(1.0f);
        }

		/// <summary>
		/// The shader swap threshold is 0.99, and at exactly 0.99 the current shader is kept;
		/// _Alpha is written on every call.
		/// </summary>
		private void SetupMaterial(float alpha)
		{
			foreach (Material material in _clonedMaterials)
			{
				if (alpha > 0.99f && material.shader != shaderOpaque)
					material.shader = shaderOpaque;
				if (alpha < 0.99f && material.shader != shaderTransparent)
					material.shader = shaderTransparent;

				material.SetFloat("_Alpha", alpha);
			}
		}

		void Update()
		{
			if (!_wasInited) return;
			float alpha = 0;
			alpha = _weaponBehaviour.ViewState == PlayerWeaponBehaviour.WeaponViewState.ThirdPerson ? _player.Alpha : _hands.Alpha;
			SetupMaterial(alpha);
		}
	}
}
