/*
 * The bounded queue of images waiting for their rendition to be downloaded.
 */
using SyviVio.Optimizely.Models;

namespace SyviVio.Optimizely.Contracts
{
    public interface ISyviVioAssetDownloadQueue
    {
        /// <summary>
        /// Returns false when the queue is full.
        /// </summary>
        bool TryEnqueue(SyviVioAssetQueueItem item);

        ValueTask<SyviVioAssetQueueItem> DequeueAsync(CancellationToken cancellationToken);
    }
}
