/*
 * One album's contents; Status reports whether the bank found the album.
 */
namespace SyviVio.Optimizely.ServiceModels
{
    public class SyviVioAlbumContent
    {
        public SyviVioResponseStatus Status { get; set; }
        public ICollection<SyviVioAsset> Assets { get; set; } = [];
    }
}
