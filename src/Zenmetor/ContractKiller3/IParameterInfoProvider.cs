/*
 * Answers, for each upgrade parameter, whether it is infinite, its numeric value, and its
 * localized name and title.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3{
    public interface IParameterInfoProvider{
        bool IsInfinityParameter(UpgradeType parameter_type);
        double GetValue(UpgradeType parameter_type);
        string GetLocalizedName(UpgradeType parameter_type);
        string GetTitleLocalizedName(UpgradeType parameter_type);
    }
}
