/*
 * The bounded queue of images waiting for their rendition to be downloaded.
 */

namespace SyviVio.Optimizely.Contracts
{
    public interface ISyviVioAssetDownloadQueue
    {
        bool TryEnqueue(SyviVioAssetQueueItem item);

        ValueTask<SyviVioAssetQueueItem> DequeueAsync(CancellationToken cancellationToken);
    }
}
