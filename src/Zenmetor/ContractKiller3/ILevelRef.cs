namespace Zenmetor.ContractKiller3{
    /// <summary>
    /// A record that stands for one level of something.
    /// </summary>
    public interface ILevelRef{
        int level { get; set; }
    }
}
