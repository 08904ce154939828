namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Mission 002: kill the first wave of enemies.
	/// </summary>
	public class TutorialStep_Mission02KillWave1 : TutorialStep_KillAll
	{
		public TutorialStep_Mission02KillWave1()
			: base("LID_TUT_KILL_ALL")
		{
		}
	}
}
