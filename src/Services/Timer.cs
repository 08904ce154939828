using System;

namespace Services
{
	/// <summary>
	/// A periodic timer of play time: PlayTime ticks it every frame with the frame's milliseconds, and it raises
	/// elapsed once for every whole period that has passed.
	/// </summary>
	public class Timer
	{
		private readonly float _periodMs;
		private float _elapsedMs;

		public Action elapsed;

		public Timer(float periodMs)
		{
			_periodMs = periodMs;
		}

		public void Tick(int deltaMs)
		{
			_elapsedMs += deltaMs;
			while (_elapsedMs >= _periodMs)
			{
				_elapsedMs -= _periodMs;
				elapsed.InvokeEvent();
			}
		}
	}
}
