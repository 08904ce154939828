namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Leads to the store, where the assault weapon is bought.
	/// </summary>
	public class TutorialStep_WaitForAssaultStore : TutorialStep_BottomBoardButton
	{
		public TutorialStep_WaitForAssaultStore()
			: base(TutorialBottomBoard.Button.Store, typeof(StoreScreen), "LID_TUT_OPEN_STORE")
		{
		}
	}
}
