/*
 * Builds an image from a bank asset and its identity mapping, parented to the album folder named in
 * the mapping, with the bank's preview as thumbnail. An image whose rendition is not stored yet is
 * handed to the download queue; one that is stored carries it as its binary data.
 */
using EPiServer.Core;
using EPiServer.DataAbstraction;
using SyviVio.Optimizely.Contracts;
using SyviVio.Optimizely.Helpers;
using SyviVio.Optimizely.Models;
using SyviVio.Optimizely.ServiceModels;
namespace SyviVio.Optimizely.Services
{
    public class SyviVioFactory(ISyviVioBlobFactory blobFactory, ISyviVioAssetDownloadQueue queue, IContentTypeRepository contentTypeRepository) : ISyviVioFactory
    {
        public async Task<SyviVioImage> CreateSyviVioImageAsync(ContentReference entryPoint, string providerKey, MappedIdentity mappedIdentity, SyviVioAsset asset, CancellationToken cancellationToken)
        {
            var contentLink = mappedIdentity.ContentLink;
            var image = new SyviVioImage
            {
                Name = asset.Name,
                ContentLink = contentLink,
                ParentLink = new ContentReference(int.Parse(SyviVioUriHelper.GetSegments(mappedIdentity)[1]), providerKey),
                ContentTypeID = contentTypeRepository.Load(typeof(SyviVioImage)).ID,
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
