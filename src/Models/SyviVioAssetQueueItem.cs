/*
 * Record that pairs a library asset with a content reference; both members must be set when it is
 * created.
 */
using EPiServer.Core;
using SyviVio.Optimizely.ServiceModels;

namespace SyviVio.Optimizely.Models
{
    public record SyviVioAssetQueueItem
    {
        public required SyviVioAsset Asset { get; init; }
        public required ContentReference AssetReference { get; init; }
    }
}
