/*
 * Stand-in for the CMS core types that src/ calls, in memory.
 */
using System.Collections.Concurrent;
using System.Collections.Specialized;
using EPiServer.Framework.Blobs;

namespace EPiServer.Core
{
    public record ContentReference(int ID, string ProviderName = null)
    {
        public static ContentReference RootPage { get; } = new(1);
        public override string ToString() => ProviderName == null ? $"{ID}" : $"{ID}__{ProviderName}";
    }

    public abstract class ContentData
    {
        public string Name { get; set; }
        public ContentReference ContentLink { get; set; }
        public ContentReference ParentLink { get; set; }
    }

    public class ContentFolder : ContentData { }

    public class ImageData : ContentData
    {
        public Blob BinaryData { get; set; }
        public Blob Thumbnail { get; set; }
    }

    public enum ContentProviderCapabilities { None, Search }

    public abstract class ContentProvider
    {
        public string Name { get; private set; }
        public ContentReference EntryPoint { get; private set; }
        public ContentProviderCapabilities Capabilities { get; private set; }

        public virtual void Initialize(string name, NameValueCollection config)
        {
            Name = name;
            EntryPoint = new(int.Parse(config["entryPoint"]));
            Capabilities = Enum.Parse<ContentProviderCapabilities>(config["capabilities"]);
        }

        public abstract ContentData LoadContent(ContentReference contentLink);
        public abstract IList<ContentReference> LoadChildrenReferences(ContentReference contentLink);
    }

    public class ProviderMap : IContentProviderManager
    {
        private readonly ConcurrentDictionary<string, ContentProvider> _providers = new();
        public void AddProvider(ContentProvider provider) => _providers[provider.Name] = provider;
        public ContentProvider GetProvider(string name) => _providers.GetValueOrDefault(name);
        public void RemoveProvider(string name) => _providers.TryRemove(name, out _);
    }

    public interface IContentProviderManager
    {
        ProviderMap ProviderMap => this as ProviderMap;
    }

    public interface IContentRepository
    {
        IEnumerable<T> GetChildren<T>(ContentReference contentLink) where T : ContentData;
        void Save(ContentData content);
    }

    public class ContentRepository : IContentRepository
    {
        private readonly ConcurrentDictionary<ContentReference, ContentData> _items = new();
        private int _lastId = ContentReference.RootPage.ID;

        public IEnumerable<T> GetChildren<T>(ContentReference contentLink) where T : ContentData =>
            _items.Values.OfType<T>().Where(c => c.ParentLink == contentLink);

        public void Save(ContentData content) => _items[content.ContentLink ??= new(Interlocked.Increment(ref _lastId))] = content;
    }

    public class MappedIdentity
    {
        public Uri ExternalIdentifier { get; init; }
        public ContentReference ContentLink { get; init; }
        public static Uri ConstructExternalIdentifier(string providerName, string path) => new($"epi.cms.identity://{providerName}/{path}");
    }

    public class IdentityMappingService
    {
        private readonly ConcurrentDictionary<Uri, MappedIdentity> _mappings = new();
        private int _lastId;

        public MappedIdentity Get(Uri externalIdentifier, bool createMissingMapping = false) =>
            createMissingMapping
                ? _mappings.GetOrAdd(externalIdentifier, uri => new() { ExternalIdentifier = uri, ContentLink = new(Interlocked.Increment(ref _lastId), uri.Host) })
                : _mappings.GetValueOrDefault(externalIdentifier);

        public MappedIdentity Get(ContentReference contentLink) => _mappings.Values.FirstOrDefault(m => m.ContentLink == contentLink);

        public IEnumerable<MappedIdentity> List(string providerName) =>
            _mappings.Values.Where(m => m.ContentLink.ProviderName == providerName);
    }

    public interface IContentLanguageAccessor { }
}
