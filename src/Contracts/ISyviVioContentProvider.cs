/*
 * The content provider as the search provider sees it: its entry point and registered name.
 */
using EPiServer.Core;

namespace SyviVio.Optimizely.Contracts
{
    public interface ISyviVioContentProvider
    {
        ContentReference EntryPoint { get; }
        string Name { get; }
    }
}
