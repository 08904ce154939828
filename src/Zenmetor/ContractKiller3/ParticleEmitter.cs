/*
 * Wraps a ParticleSystem whose automatic emission is turned off, so particles appear only through
 * Emit. Emit hands the public particle template to the system. Awake records the system's start
 * size, lifetime and color as the minimums the helpers build on, and presets the template's axis
 * of rotation.
 */
using UnityEngine;
using System.Reflection;

namespace Zenmetor.ContractKiller3
{
	[AddComponentMenu("CK3/Effects/Particle Emitter")]
	public class ParticleEmitter : MonoBehaviour
	{
		public Vector3 axisOfRotation = new Vector3(1.0f, 1.0f, 1.0f);

		public float sizeRange;
		public float lifetimeRange;
		public float particleLength;

		[System.NonSerialized]
		public ParticleSystem.Particle particle;

		private ParticleSystem _emitter;

		private float _minSize;
		private float _minLifetime;
		private Color32 _color;

		public void Play()
		{
			_emitter.Play();
		}

		public void Stop()
		{
			_emitter.Stop();
		}

		public void Emit()
		{
			_emitter.Emit(particle);
		}

		public float minSize { get { return _minSize; } }
		/// <summary>
		/// Example: a start size of 0.5, sizeRange 1 and rnd01 0.25 give 0.75.
		/// </summary>
		public float GetRndSize(float rnd01) { return _minSize + sizeRange * rnd01; }

		public float minLifetime { get { return _minLifetime; } }
		public float GetRndLifetime(float rnd01) { return _minLifetime + lifetimeRange * rnd01; }

		public Color32 color { get { return _color; } }

		protected virtual void Awake()
		{
			_emitter = particleSystem;
			_emitter.enableEmission = false;
			_minSize = _emitter.startSize;
			_minLifetime = _emitter.startLifetime;
			_color = _emitter.startColor;
            // The struct is boxed so that reflection writes the private field into the box and
            // then unboxes it back. Setting a field on an unboxed struct through reflection would
            // change only a temporary copy.
            object obj = particle;
            typeof(ParticleSystem.Particle)
                .GetField("m_AxisOfRotation", BindingFlags.NonPublic | BindingFlags.Instance).
                SetValue(obj, axisOfRotation.normalized);
            particle = (ParticleSystem.Particle)obj;
		}
	}
}
