using System.Diagnostics;

/// <summary>
/// Facts about the running process that the engine does not report.
/// </summary>
public static class NativeUtils
{
	/// <summary>
	/// Bytes of memory the process uses now (its working set), capped at int.MaxValue.
	/// </summary>
	public static int GetCurrentMemoryBytes()
	{
		using (Process process = Process.GetCurrentProcess())
		{
			long bytes = process.WorkingSet64;
			return bytes > int.MaxValue ? int.MaxValue : (int)bytes;
		}
	}
}
