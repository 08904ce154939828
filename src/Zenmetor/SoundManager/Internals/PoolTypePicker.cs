/*
 * Concurrency choice for a sample: either its own pool of uniquePoolSize sources, which may be
 * interruptable, or a shared pool looked up by sharedPoolID.
 */
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	[System.Serializable]
	public class PoolTypePicker
	{
		[BoolToEnum("Unique Pool", "Shared Pool", "Audio Pool Type")]
		public bool useUniquePool = true;
		public string sharedPoolID = "Default";
		public int uniquePoolSize = 1;
		public bool isInterruptable = true;
	}
}
