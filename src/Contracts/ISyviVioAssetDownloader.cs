/*
 * Downloads the configured rendition of one queued image and stores it.
 */

namespace SyviVio.Optimizely.Contracts
{
    public interface ISyviVioAssetDownloader
    {
        Task DownloadAsync(SyviVioAssetQueueItem item, CancellationToken cancellationToken);
    }
}
