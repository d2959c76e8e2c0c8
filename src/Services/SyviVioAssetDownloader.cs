/*
 * Stores the DownloadVariant rendition of a queued asset as its image's binary data.
 */
namespace SyviVio.Optimizely.Services
{
    public class SyviVioAssetDownloader(ISyviVioHttpClient httpClient, ISyviVioBlobFactory blobFactory, IOptions<SyviVioOptions> options) : ISyviVioAssetDownloader
    {
        public async Task DownloadAsync(SyviVioAssetQueueItem item, CancellationToken cancellationToken)
        {
            var bytes = await httpClient.GetImageAsync(item.Asset.Id, options.Value.DownloadVariant, cancellationToken);
            if (bytes != null)
            {
                blobFactory.SaveBinaryData(item.AssetReference, bytes);
            }
        }
    }
}
