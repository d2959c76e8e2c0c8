/*
 * Shows albums as folders and their assets as images; bank answers other than null are cached.
 */
using Microsoft.Extensions.Caching.Memory;
using SyviVio.Optimizely.Helpers;
namespace SyviVio.Optimizely.ContentProviders
{
    public class SyviVioContentProvider(
        IContentRepository contentRepository,
        IdentityMappingService identityMappingService,
        ISyviVioHttpClient syviVioHttpClient,
        ISyviVioFactory syviVioFactory,
        IMemoryCache memoryCache,
        IOptions<SyviVioOptions> options
    ) : ContentProvider, ISyviVioContentProvider
    {
        public ContentFolder GetEntryPoint(string name)
        {
            var folder = contentRepository.GetChildren<ContentFolder>(ContentReference.RootPage).FirstOrDefault(f => f.Name == name);
            if (folder == null)
            {
                folder = new ContentFolder { Name = name, ParentLink = ContentReference.RootPage };
                contentRepository.Save(folder);
            }
            return folder;
        }

        public override ContentData LoadContent(ContentReference contentLink)
        {
            var mappedIdentity = identityMappingService.Get(contentLink);
            if (mappedIdentity == null)
            {
                return null;
            }
            var segments = SyviVioUriHelper.GetSegments(mappedIdentity);
            return SyviVioUriHelper.GetResourceType(mappedIdentity) switch
            {
                SyviVioResourceType.Folder => GetAlbums()?.FirstOrDefault(a => a.Id == segments[1]) is { } album
                    ? new SyviVioFolder { Name = album.Name, ContentLink = contentLink, ParentLink = EntryPoint }
                    : null,
                SyviVioResourceType.Image => GetAlbumContent(segments[2])?.Assets.FirstOrDefault(a => a.Id == segments[3]) is { } asset
                    ? syviVioFactory.CreateSyviVioImageAsync(EntryPoint, Name, mappedIdentity, asset, CancellationToken.None).GetAwaiter().GetResult()
                    : null,
                _ => null,
            };
        }

        public override IList<ContentReference> LoadChildrenReferences(ContentReference contentLink)
        {
            if (contentLink == EntryPoint)
            {
                return (GetAlbums() ?? []).Select(a => GetMappedLink(SyviVioUriHelper.GetFolderUri(a.Id))).ToList();
            }
            var albumId = identityMappingService.Get(contentLink) is { } mappedIdentity ? SyviVioUriHelper.GetAlbumId(mappedIdentity) : null;
            var content = albumId == null ? null : GetAlbumContent(albumId);
            if (content?.Status != SyviVioResponseStatus.Success)
            {
                return [];
            }
            return content.Assets.Select(a => GetMappedLink(SyviVioUriHelper.GetImageUri(contentLink, albumId, a))).ToList();
        }

        private ContentReference GetMappedLink(string uri) =>
            identityMappingService.Get(MappedIdentity.ConstructExternalIdentifier(Name, uri), true).ContentLink;

        private ICollection<SyviVioAlbum> GetAlbums() => GetCached("syvivio:albums", ct => syviVioHttpClient.GetAlbumListAsync(ct));

        private SyviVioAlbumContent GetAlbumContent(string albumId) => GetCached("syvivio:album:" + albumId, ct => syviVioHttpClient.GetAlbumContentAsync(albumId, ct));

        private T GetCached<T>(string key, Func<CancellationToken, Task<T>> load) where T : class
        {
            if (!memoryCache.TryGetValue(key, out T value))
            {
                value = load(CancellationToken.None).GetAwaiter().GetResult();
                if (value != null)
                {
                    memoryCache.Set(key, value, options.Value.CacheDuration);
                }
            }
            return value;
        }
    }
}
