/*
 * Stores an image's thumbnail, made from the bank's preview, and its downloaded rendition in the
 * CMS blob store under ids derived from the image's content link.
 */
using EPiServer.Core;
using EPiServer.Framework.Blobs;
using SyviVio.Optimizely.Contracts;
namespace SyviVio.Optimizely.Services
{
    public class SyviVioBlobFactory(IBlobFactory blobFactory, ISyviVioHttpClient httpClient) : ISyviVioBlobFactory
    {
        public async Task<Blob> GetThumbnailAsync(ContentReference contentLink, string assetId, CancellationToken cancellationToken)
        {
            var id = GetBlobId(contentLink, "thumbnail");
            if (blobFactory.GetBlob(id) is { } blob)
            {
                return blob;
            }
            var bytes = await httpClient.GetPreviewAsync(assetId, cancellationToken);
            return bytes == null ? null : Save(id, bytes);
        }

        public Blob GetBinaryData(ContentReference contentLink) => blobFactory.GetBlob(GetBlobId(contentLink, "binary"));

        public void SaveBinaryData(ContentReference contentLink, byte[] bytes) => Save(GetBlobId(contentLink, "binary"), bytes);

        private Blob Save(Uri id, byte[] bytes)
        {
            var blob = new Blob(id, bytes);
            blobFactory.Save(blob);
            return blob;
        }

        private static Uri GetBlobId(ContentReference contentLink, string name) => new($"epi.fx.blob://default/syvivio/{contentLink.ID}/{name}");
    }
}
