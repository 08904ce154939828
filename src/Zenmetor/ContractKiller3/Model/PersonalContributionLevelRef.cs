/*
 * Level record giving the xp required and a maximum bridges count, along with level and lid.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class PersonalContributionLevelRef : EntityRef, ILevelRef, ILocRef
	{
        public long xp_req;
        public int maxBridgesCount;

        public int level { get; set; }
        public string lid { get; set; }
	}
}
