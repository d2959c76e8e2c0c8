/*
 * Fetches the DownloadVariant rendition of a queued asset and stores it as the binary data of the
 * image at the item's AssetReference.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using SyviVio.Optimizely.Contracts;
using SyviVio.Optimizely.Models;
using SyviVio.Optimizely.Options;
namespace SyviVio.Optimizely.Services
{
    public class SyviVioAssetDownloader(ISyviVioHttpClient httpClient, ISyviVioBlobFactory blobFactory, IOptions<SyviVioOptions> options, ILogger<SyviVioAssetDownloader> logger) : ISyviVioAssetDownloader
    {
        public async Task DownloadAsync(SyviVioAssetQueueItem item, CancellationToken cancellationToken)
        {
            var bytes = await httpClient.GetImageAsync(item.Asset.Id, options.Value.DownloadVariant, cancellationToken);
            if (bytes == null)
            {
                logger.LogWarning("SyviVio asset {AssetId} was not downloaded", item.Asset.Id);
                return;
            }
            blobFactory.SaveBinaryData(item.AssetReference, bytes);
        }
    }
}
