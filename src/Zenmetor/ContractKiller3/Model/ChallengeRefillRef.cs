namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Describes params of refilling some challenge mode that will be used for
    /// all brackets that pay rewards.
    /// </summary>
    public class ChallengeRefillRef : EntityRef, IAlwaysAddableRef
    {
    }
}
