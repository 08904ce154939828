using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Renders the full-screen post effects with its own camera, over the cameras attached to it, in
	/// the current configuration (the default one until another is set).
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class PostProcessManager : MonoBehaviour
	{
		public PostProcessConfiguration defaultConfiguration;

		private readonly List<Camera> _cameras = new List<Camera>();
		private PostProcessConfiguration _currentConfiguration;

		public PostProcessConfiguration CurrentConfiguration
		{
			get { return _currentConfiguration != null ? _currentConfiguration : defaultConfiguration; }
			set { _currentConfiguration = value; }
		}

		/// <summary>
		/// The camera's picture goes through the effects.
		/// </summary>
		public void AttachCameraToPostProcess(Camera camera)
		{
			if (camera != null && !_cameras.Contains(camera))
			{
				_cameras.Add(camera);
			}
		}

		private void Update()
		{
			_cameras.RemoveAll(c => c == null);
		}
	}
}
