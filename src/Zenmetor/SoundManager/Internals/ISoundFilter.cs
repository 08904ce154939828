using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	/// <summary>
	/// An audio filter put on a source's object; told when the source plays, pauses and stops.
	/// Disposing removes it from the object.
	/// </summary>
	public interface ISoundFilter : IDisposable
	{
		void Attach(GameObject sourceObject);

		void OnSourcePlay();

		void OnSourcePause();

		void OnSourceStop();
	}

	/// <summary>
	/// An asset that makes a new filter for each source it configures.
	/// </summary>
	public interface ISoundFilterConfiguration
	{
		ISoundFilter GetFilter();
	}

	public interface ISoundFilterConfigurationContainer
	{
		IEnumerable<ISoundFilter> CreateFilters();
	}
}
