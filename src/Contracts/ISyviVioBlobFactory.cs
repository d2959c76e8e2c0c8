/*
 * Keeps the thumbnail and the downloaded rendition of each image as blobs.
 */
using EPiServer.Framework.Blobs;

namespace SyviVio.Optimizely.Contracts
{
    public interface ISyviVioBlobFactory
    {
        Task<Blob> GetThumbnailAsync(ContentReference contentLink, string assetId, CancellationToken cancellationToken);

        Blob GetBinaryData(ContentReference contentLink);

        void SaveBinaryData(ContentReference contentLink, byte[] bytes);
    }
}
