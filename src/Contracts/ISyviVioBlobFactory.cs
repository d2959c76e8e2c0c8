/*
 * Keeps the thumbnail and the downloaded rendition of each image as blobs.
 */
using EPiServer.Core;
using EPiServer.Framework.Blobs;

namespace SyviVio.Optimizely.Contracts
{
    public interface ISyviVioBlobFactory
    {
        Task<Blob> GetThumbnailAsync(ContentReference contentLink, string assetId, CancellationToken cancellationToken);

        /// <summary>
        /// Returns null until the rendition has been stored.
        /// </summary>
        Blob GetBinaryData(ContentReference contentLink);

        void SaveBinaryData(ContentReference contentLink, byte[] bytes);
    }
}
