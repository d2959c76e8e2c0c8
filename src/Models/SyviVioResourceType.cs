/*
 * Classifies image bank resources, with Unknown for anything neither folder nor image.
 */
namespace SyviVio.Optimizely.Models
{
    public enum SyviVioResourceType
    {
        Folder,
        Image,
        Unknown
    }
}
