namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	/// <summary>
	/// An action an idle humanoid can play, such as looking around or stretching.
	/// </summary>
	public interface IIdleActionDesc
	{
		string actionName { get; }

		float duration { get; }
	}

	/// <summary>
	/// The humanoid while it walks or runs along a trajectory.
	/// </summary>
	public interface IHumanoidMotionModel
	{
	}
}
