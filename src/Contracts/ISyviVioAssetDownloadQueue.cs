/*
 * The bounded queue of images waiting for their rendition to be downloaded.
 */

namespace SyviVio.Optimizely.Contracts
{
    public interface ISyviVioAssetDownloadQueue
    {
        // False when the queue is full.
        bool TryEnqueue(SyviVioAssetQueueItem item);

        ValueTask<SyviVioAssetQueueItem> DequeueAsync(CancellationToken cancellationToken);
    }
}
