/*
 * Names moments in switches between scope, third-person and first-person views, such as hiding the
 * player in cover.
 */
namespace Zenmetor.ContractKiller3{
    public enum ViewTransitionEvents{
        ScopeToThirdPlayerAppearance,
        ThirdToScopePlayerDisappearance,
        ThirdToFirstPlayerUnhideInCover,
        FirstToThirdPlayerHideInCover,
    }
}
