/*
 * An album as the image bank lists it.
 */
namespace SyviVio.Optimizely.ServiceModels
{
    public class SyviVioAlbum
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
