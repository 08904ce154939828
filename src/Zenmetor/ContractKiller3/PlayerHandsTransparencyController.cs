/*
 * Fades this object's matching materials between opaque and transparent when the HUD enters or
 * leaves the zoomed state. Awake clones the matching materials and subscribes to HUD state
 * messages. OnHUDStateChanged starts a fade out on zoom and a fade in otherwise, and Update steps
 * alpha over ChangeTime using Env.realTime. The current alpha is exposed through Alpha, which
 * PlayerWeaponTransparencyController reads.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class PlayerHandsTransparencyController : MonoBehaviour, Message.ISubscriber, MessageHUDState.ISubscriber
	{
		private bool _zoomed;

		public Shader shaderOpaque;
		public Shader shaderTransparent;
		public List<Material> Materials = new List<Material>();

		private List<Material> _clonedMaterials = new List<Material>();

		public float Alpha { get; private set; }

		public float ChangeTime = 0.15f;
		private float _timeLeft;

		private float _alpha = 1.0f;
		private float _direction = 1.0f;


		void Awake()
		{
			if (shaderOpaque == null)
				shaderOpaque = Shader.Find("CK3/Bumped Specular with RealLights");
			if (shaderTransparent == null)
				shaderTransparent = Shader.Find("CK3/Bumped Specular Transparent with RealLights");
			CloneMaterials();
			GameMessenger.Get<MessageHUDState>().Subscribe(this);
		}

		void OnEnable()
		{
			// Each enable restarts a fade in from alpha 0 and clears the zoomed flag.
			StartAppearance();
		}

		void OnDisable()
		{
			GameMessenger.Get<MessageHUDState>().Unsubscribe(this);
		}

		private void CloneMaterials()
		{
			Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
			Materials.RemoveAll(mat => mat == null);
			for (int r = 0; r < renderers.Length; r++)
			{
				for (int rm = 0; rm < renderers[r].sharedMaterials.Length; rm++)
				{
					// A renderer material is picked when its name contains the name of any listed
					// material. Reading renderers[r].materials gives per-renderer copies, so the
					// fades don't change the shared materials.
					if (Materials.Find(mat => renderers[r].sharedMaterials[rm].name.Contains(mat.name)))
					{
						_clonedMaterials.Add(renderers[r].materials[rm]);
					}
				}
			}
		}

		private void SetupMaterial(float alpha)
		{
			Alpha = alpha;
			foreach (Material material in _clonedMaterials)
			{
				// Above 0.99 the opaque shader is set and below it the transparent one; at exactly
				// 0.99 the current shader is kept.
				if (alpha > 0.99f && material.shader != shaderOpaque)
					material.shader = shaderOpaque;
				if (alpha < 0.99f && material.shader != shaderTransparent)
					material.shader = shaderTransparent;
				material.SetFloat("_Alpha", alpha);
			}
		}

		private void StartAppearance()
		{
			_zoomed = false;
			_alpha = 0.0f;
			_direction = 1.0f;
			_timeLeft = ChangeTime;
		}

		private void StartDisappearance()
		{
			_zoomed = true;
			_alpha = 1.0f;
			_direction = -1.0f;
			_timeLeft = ChangeTime;
		}

		void Update()
		{
			if (_timeLeft > 0)
			{
				float dt = Env.realTime.Delta;
				_timeLeft -= dt;
				// Example: with ChangeTime 0.15 and a 0.05 s frame, alpha moves by a third each
				// frame, so a fade spans about three frames.
				_alpha = Mathf.Clamp01(_alpha + _direction * dt / ChangeTime);

				SetupMaterial(_alpha);
			}
		}

		public void OnHUDStateChanged(HUDState state)
		{
			if (state == HUDState.Zoomed && !_zoomed)
			{
				StartDisappearance();
			}
			else if (state != HUDState.Zoomed && _zoomed)
			{
				StartAppearance();
			}

			_zoomed = state == HUDState.Zoomed;
		}
	}
}
