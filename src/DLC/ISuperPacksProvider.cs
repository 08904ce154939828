using Zenmetor.DynamicContentPipeline;

namespace DLC
{
    /// <summary>
    /// Where the super packs (the manifests of all packs) come from: registered for download from
    /// the A/B testing resolution, then read from where they were downloaded.
    /// </summary>
    public interface ISuperPacksProvider
    {
        void RegisterSuperPacksForDownloading(ABTestingResolution resolution);

        /// <summary>
        /// Null when a manifest can't be read.
        /// </summary>
        SuperPack ReadDownloadedSuperPack();
    }
}
