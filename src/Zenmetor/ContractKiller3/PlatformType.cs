/*
 * Names the target platforms: iOS and Android.
 */
namespace Zenmetor.ContractKiller3{
    public enum PlatformType{
        IOS,
        ANDROID
    }
}
