/*
 * Progress snapshots that only their constructors can set: a step number and a float progress
 * within that step, with subclasses adding a pack list or a text message.
 */
namespace Zenmetor.ContractKiller3
{
	using System.Collections.Generic;

	public class ProgressData
	{
		public ProgressData(int step, float stepProgress)
		{
			Step = step;
			StepProgress = stepProgress;
		}

		public int Step { get; private set; }
		public float StepProgress { get; private set; }
	}

	public class ProgressData_Pack : ProgressData
	{
		/// <summary>
		/// Holds the caller's list reference rather than a copy, so later changes by the caller
		/// show through PacksToLoad.
		/// </summary>
		private readonly List<string> _packsToLoad;

		public ProgressData_Pack(int step, List<string> packsToLoad) : base(step, 0f)
		{
			_packsToLoad = packsToLoad;
		}

		public List<string> PacksToLoad { get { return _packsToLoad; } }
	}

	public class ProgressData_Message : ProgressData
	{
		private readonly string _message;

		/// <summary>
		/// The message-only constructor starts the step at progress 0.
		/// </summary>
		public ProgressData_Message(int step, string message)
			: this(step, 0f, message)
		{
		}

		public ProgressData_Message(int step, float stepProgress, string message)
			: base(step, stepProgress)
		{
			_message = message;
		}

		public string Message { get { return _message; } }
	}
}
