/*
 * Bounded by DownloadQueueSize; a full queue drops the item, offered again on the next load.
 */
using System.Threading.Channels;
namespace SyviVio.Optimizely.Services
{
    public class SyviVioAssetDownloadQueue(IOptions<SyviVioOptions> options) : ISyviVioAssetDownloadQueue
    {
        private readonly Channel<SyviVioAssetQueueItem> _channel = Channel.CreateBounded<SyviVioAssetQueueItem>(options.Value.DownloadQueueSize);

        public bool TryEnqueue(SyviVioAssetQueueItem item) => _channel.Writer.TryWrite(item);

        public ValueTask<SyviVioAssetQueueItem> DequeueAsync(CancellationToken cancellationToken) => _channel.Reader.ReadAsync(cancellationToken);
    }
}
