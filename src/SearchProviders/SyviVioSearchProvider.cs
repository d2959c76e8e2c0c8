/*
 * Answers edit-UI searches by sending the query text to the photo library through the HTTP client
 * and turning hits into image search results. For each returned asset it finds the album folder
 * among the identity mappings kept under the "syvivio" key, builds the image URI from that folder
 * and album, and looks up the image's own mapping. The content factory then builds the image
 * content under the content provider's entry point, and the base class converts it into a search
 * result. Assets without an album id, a known album folder, an existing image mapping or factory
 * output are dropped silently.
 */
using EPiServer.Cms.Shell.Search;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Framework.Localization;
using EPiServer.Shell.Search;
using Microsoft.Extensions.Logging;
using System.Threading;
using SyviVio.Optimizely.Contracts;
using SyviVio.Optimizely.Helpers;
using SyviVio.Optimizely.Models;
namespace SyviVio.Optimizely.SearchProviders
{
    /// <summary>
    /// The attribute lets the CMS shell discover this class and offer it as a search provider.
    /// </summary>
    [SearchProvider]
    public class SyviVioSearchProvider(
        LocalizationService localizationService,
        EPiServer.Web.ISiteDefinitionResolver siteDefinitionResolver,
        IContentTypeRepository contentTypeRepository,
        EPiServer.Web.Routing.EditUrlResolver editUrlResolver,
        EPiServer.ServiceLocation.ServiceAccessor<EPiServer.Web.SiteDefinition> currentSiteDefinition,
        IContentLanguageAccessor languageResolver,
        EPiServer.Web.Routing.UrlResolver urlResolver,
        EPiServer.Web.TemplateResolver templateResolver,
        EPiServer.Shell.UIDescriptorRegistry uiDescriptorRegistry,
        IdentityMappingService identityMappingService,
        ISyviVioHttpClient syviVioHttpClient,
        ISyviVioFactory syviVioFactory,
        ISyviVioContentProvider syviVioContentProvider,
        ILogger<SyviVioSearchProvider> logger
    ) : ContentSearchProviderBase<SyviVioImage, ContentType>(localizationService,
            siteDefinitionResolver,
            contentTypeRepository,
            editUrlResolver,
            currentSiteDefinition,
            languageResolver,
            urlResolver,
            templateResolver,
            uiDescriptorRegistry)
    {
        private readonly ISyviVioFactory _syviVioFactory = syviVioFactory;
        private readonly IdentityMappingService _identityMappingService = identityMappingService;
        private readonly ISyviVioHttpClient _syviVioHttpClient = syviVioHttpClient;
        private readonly ISyviVioContentProvider _syviVioContentProvider = syviVioContentProvider;
        private readonly ILogger<SyviVioSearchProvider> _logger = logger;

        /// <summary>
        /// The base class requires a synchronous result, so both async calls inside are waited on
        /// with no cancellation.
        /// </summary>
        public override IEnumerable<SearchResult> Search(Query query)
        {
            var list = new List<SearchResult>();
            var assets = _syviVioHttpClient.SearchAsync(query.SearchQuery, CancellationToken.None).ConfigureAwait(false).GetAwaiter().GetResult();
            // A null response from the client gives an empty result rather than an error.
            if (assets == null)
            {
                return [];
            }

            foreach (var asset in assets)
            {
                // Without an album id there is no folder to place the image under, so the asset
                // cannot be shown.
                if (asset.AlbumId == null)
                {
                    continue;
                }
                var contentReference = GetAlbumFolder(asset.AlbumId);
                if (contentReference == null)
                {
                    continue;
                }
                var imageUri = SyviVioUriHelper.GetImageUri(contentReference, asset.AlbumId, asset);
                // The external identifier is built from the provider key and the image URI, so the
                // URI has to match the one used when the mapping was stored or the lookup below
                // misses.
                var id = MappedIdentity.ConstructExternalIdentifier("syvivio", imageUri);
                var mappedIdentity = _identityMappingService.Get(id);
                // A null mapping means the image has no content identity yet, and it is left out
                // of the results.
                if (mappedIdentity == null)
                {
                    continue;
                }
                // The same "syvivio" key and the provider's entry point are passed so the built
                // image belongs to the registered content provider.
                var mappedData = _syviVioFactory.CreateSyviVioImageAsync(_syviVioContentProvider.EntryPoint, "syvivio", mappedIdentity, asset, CancellationToken.None).ConfigureAwait(false).GetAwaiter().GetResult();
                if (mappedData == null)
                {
                    continue;
                }
                list.Add(CreateSearchResult(mappedData));
            }
            return list;
        }

        /// <summary>
        /// Area uses the same key the provider and identity mappings use.
        /// </summary>
        public override string Area => "syvivio";

        /// <summary>
        /// The category label shown in the search UI comes from the content provider's name.
        /// </summary>
        public override string Category => _syviVioContentProvider.Name;
        protected override string IconCssClass => "epi-resourceIcon epi-resourceIcon-block";

        /// <summary>
        /// Scans every "syvivio" mapping and parses an album id out of each, returning the first
        /// match's content link or null. This runs once per asset, so 20 hits against 500 mappings
        /// can cost up to 10,000 parse calls.
        /// </summary>
        private ContentReference? GetAlbumFolder(string albumId)
        {
            var mappedIdentity = _identityMappingService.List("syvivio").FirstOrDefault(x => SyviVioUriHelper.GetAlbumId(x) == albumId);
            return mappedIdentity?.ContentLink;
        }
    }
}
