namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// On the PvP screen: find an opponent (free in the tutorial).
	/// </summary>
	public class TutorialStep_PVP_WaitForMatch : TutorialStep_ElementButton
	{
		public TutorialStep_PVP_WaitForMatch()
			: base(TutorialElements.ItemType.PVPFind, UIWidget.Pivot.TopLeft, typeof(PVPMatchupScreen), "LID_TUT_FIND_OPPONENT")
		{
		}
	}
}
