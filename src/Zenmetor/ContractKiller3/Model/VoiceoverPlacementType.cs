namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// Moment a voiceover acknowledgement is played at. No code names a member yet.
    /// </summary>
    public enum VoiceoverPlacementType{
    }
}
