namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Mission 002: kill the second wave of enemies.
	/// </summary>
	public class TutorialStep_Mission02KillWave2 : TutorialStep_KillAll
	{
		public TutorialStep_Mission02KillWave2()
			: base("LID_TUT_KILL_ALL")
		{
		}
	}
}
