using System;

namespace Zenmetor.SoundManager.Internals
{
	/// <summary>
	/// A list of handlers that the pump calls; handlers may add or remove themselves while called.
	/// </summary>
	public interface IEvent
	{
		void AddHandler(Action handler);

		void RemoveHandler(Action handler);
	}

	/// <summary>
	/// Drives the sound manager's timing: every frame, on each level load, and a clock that stops
	/// while the application is paused.
	/// </summary>
	public interface IUpdatePump
	{
		IEvent updateEvent { get; }

		IEvent levelLoadedEvent { get; }

		/// <summary>
		/// Seconds of real time since start-up, less the time spent in application pause.
		/// </summary>
		float realGameTime { get; }
	}
}
