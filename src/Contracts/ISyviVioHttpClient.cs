/*
 * Declares the cancellable asynchronous calls to the image bank: listing albums, reading one
 * album's contents, fetching image or preview bytes, and searching assets.
 */
using SyviVio.Optimizely.ServiceModels;

namespace SyviVio.Optimizely.Contracts
{
    public interface ISyviVioHttpClient
    {
        Task<ICollection<SyviVioAlbum>> GetAlbumListAsync(CancellationToken cancellationToken);

        Task<SyviVioAlbumContent> GetAlbumContentAsync(string albumId, CancellationToken cancellationToken);

        /// <summary>
        /// Returns the image as raw bytes, and the variant string selects which rendition is
        /// fetched.
        /// </summary>
        Task<byte[]> GetImageAsync(string imageId, string variant, CancellationToken cancellationToken);

        Task<byte[]> GetPreviewAsync(string imageId, CancellationToken cancellationToken);

        Task<ICollection<SyviVioAsset>> SearchAsync(string searchString, CancellationToken cancellationToken);
    }
}
