/*
 * Builds an image under its album folder with a thumbnail; until stored, its rendition is queued.
 */
using SyviVio.Optimizely.Helpers;
namespace SyviVio.Optimizely.Services
{
    public class SyviVioFactory(ISyviVioBlobFactory blobFactory, ISyviVioAssetDownloadQueue queue) : ISyviVioFactory
    {
        public async Task<SyviVioImage> CreateSyviVioImageAsync(ContentReference entryPoint, string providerKey, MappedIdentity mappedIdentity, SyviVioAsset asset, CancellationToken cancellationToken)
        {
            var contentLink = mappedIdentity.ContentLink;
            var image = new SyviVioImage
            {
                Name = asset.Name,
                ContentLink = contentLink,
                ParentLink = new ContentReference(int.Parse(SyviVioUriHelper.GetSegments(mappedIdentity)[1]), providerKey),
                Thumbnail = await blobFactory.GetThumbnailAsync(contentLink, asset.Id, cancellationToken),
                BinaryData = blobFactory.GetBinaryData(contentLink),
            };
            if (image.BinaryData == null)
            {
                queue.TryEnqueue(new SyviVioAssetQueueItem { Asset = asset, AssetReference = contentLink });
            }
            return image;
        }
    }
}
