namespace Zenmetor.ContractKiller3.ButtonCommands
{
  /// <summary>
  /// The replay controls of the clan war TV (CKTV) footer.
  /// </summary>
  public enum CktvControls
  {
    Play,
    Pause,
    Forward,
    Back
  }
}
