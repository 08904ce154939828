using System;

namespace Zenmetor.GameplayUtils
{
	/// <summary>
	/// Fast random numbers for gameplay effects (xorshift32). One shared generator, instance,
	/// which Init reseeds when a mission starts. A raw value can be turned into a number in
	/// [0, 1) with GetFloatValue, so one value can drive several properties and also serve as a
	/// seed (particles).
	/// </summary>
	public class Rand
	{
		private static Rand _instance = new Rand((uint)Environment.TickCount);

		private uint _state;

		private Rand(uint seed)
		{
			// xorshift never leaves the state 0, so 0 is not a usable seed.
			_state = seed != 0 ? seed : 0x9E3779B9u;
		}

		public static Rand instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Starts a new sequence, seeded from the clock.
		/// </summary>
		public static void Init()
		{
			_instance = new Rand((uint)Environment.TickCount ^ (uint)DateTime.UtcNow.Ticks);
		}

		/// <summary>
		/// The next random 32-bit value.
		/// </summary>
		public uint uintValue
		{
			get
			{
				uint x = _state;
				x ^= x << 13;
				x ^= x >> 17;
				x ^= x << 5;
				_state = x;
				return x;
			}
		}

		/// <summary>
		/// Maps a random 32-bit value to [0, 1): the top 24 bits, which a float holds exactly.
		/// </summary>
		public static float GetFloatValue(uint value)
		{
			return (value >> 8) * (1f / 16777216f);
		}
	}
}
