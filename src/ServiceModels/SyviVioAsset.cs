/*
 * An image in the bank; AlbumId names the album that holds it.
 */
namespace SyviVio.Optimizely.ServiceModels
{
    public class SyviVioAsset
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string AlbumId { get; set; }
    }
}
