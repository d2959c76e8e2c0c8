/*
 * The content provider's entry point and registered name.
 */

namespace SyviVio.Optimizely.Contracts
{
    public interface ISyviVioContentProvider
    {
        ContentReference EntryPoint { get; }
        string Name { get; }
    }
}
