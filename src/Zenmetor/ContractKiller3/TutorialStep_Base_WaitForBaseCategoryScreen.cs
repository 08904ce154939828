namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Leads to the base categories.
	/// </summary>
	public class TutorialStep_Base_WaitForBaseCategoryScreen : TutorialStep_BottomBoardButton
	{
		public TutorialStep_Base_WaitForBaseCategoryScreen()
			: base(TutorialBottomBoard.Button.Base, typeof(BaseCategoriesScreen), "LID_TUT_OPEN_BASE")
		{
		}
	}
}
