/*
 * Stand-in for the CMS shell types that src/ calls.
 */
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Shell.Search;

namespace EPiServer.Shell
{
    public class UIDescriptorRegistry { }
}

namespace EPiServer.Shell.Modules
{
    public class ModuleDetails
    {
        public string Name { get; set; }
        public List<string> Assemblies { get; } = [];
    }

    public class ProtectedModuleOptions
    {
        public List<ModuleDetails> Items { get; } = [];
    }
}

namespace EPiServer.Shell.Search
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SearchProviderAttribute : Attribute { }

    public record Query(string SearchQuery);

    public record SearchResult(string Url, string Title, string IconCssClass);
}

namespace EPiServer.Cms.Shell.Search
{
    // The CMS services that src/ hands on are taken and not used.
    public abstract class ContentSearchProviderBase<TContent, TContentType>(params object[] services)
        where TContent : ContentData where TContentType : ContentType
    {
        public abstract IEnumerable<SearchResult> Search(Query query);
        public abstract string Area { get; }
        public abstract string Category { get; }
        protected abstract string IconCssClass { get; }
        protected SearchResult CreateSearchResult(TContent content) => new(content.ContentLink.ToString(), content.Name, IconCssClass);
    }
}
