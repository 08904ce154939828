/*
 * Tests whether a unit node meets a condition.
 */
namespace Zenmetor.ContractKiller3{
    public interface INodeSpecification{
        bool IsSatisfied(UnitNode node);
    }
}
