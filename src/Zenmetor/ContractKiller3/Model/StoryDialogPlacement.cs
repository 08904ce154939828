namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// When a story dialog of a mission is shown.
    /// </summary>
    public enum StoryDialogPlacement{
        MissionStart,
        AfterMission,
    }
}
