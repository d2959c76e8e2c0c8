/*
 * Keeps an image's thumbnail (the bank's preview) and rendition as blobs named by its link.
 */
using EPiServer.Framework.Blobs;
namespace SyviVio.Optimizely.Services
{
    public class SyviVioBlobFactory(IBlobFactory blobFactory, ISyviVioHttpClient httpClient) : ISyviVioBlobFactory
    {
        public async Task<Blob> GetThumbnailAsync(ContentReference contentLink, string assetId, CancellationToken cancellationToken)
        {
            var id = GetBlobId(contentLink, "thumbnail");
            return blobFactory.GetBlob(id) ?? (await httpClient.GetPreviewAsync(assetId, cancellationToken) is { } bytes ? blobFactory.Save(id, bytes) : null);
        }

        public Blob GetBinaryData(ContentReference contentLink) => blobFactory.GetBlob(GetBlobId(contentLink, "binary"));

        public void SaveBinaryData(ContentReference contentLink, byte[] bytes) => blobFactory.Save(GetBlobId(contentLink, "binary"), bytes);

        private static Uri GetBlobId(ContentReference contentLink, string name) => new($"epi.fx.blob://default/syvivio/{contentLink.ID}/{name}");
    }
}
