/*
 * Stand-in for the CMS web and service location types that src/ calls.
 */
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Framework.Blobs;
using EPiServer.Framework.Localization;
using EPiServer.Shell;
using EPiServer.Web;
using EPiServer.Web.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace EPiServer.Web
{
    public class InitializationModule { }
    public interface ISiteDefinitionResolver { }
    public class SiteDefinition { }
    public class TemplateResolver { }
}

namespace EPiServer.Web.Routing
{
    public class EditUrlResolver { }
    public class UrlResolver { }
}

namespace EPiServer.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ContentTypeAttribute : Attribute
    {
        public string DisplayName, GUID, Description, GroupName;
        public bool AvailableInEditMode = true;
    }
}

namespace EPiServer.DataAbstraction
{
    public class ContentType { }
    public interface IContentTypeRepository { }
}

namespace EPiServer.ServiceLocation
{
    public delegate T ServiceAccessor<out T>();

    public record ServiceConfigurationContext(IServiceCollection Services);

    public record ServiceLocationHelper(IServiceProvider Advanced);

    public static class CmsStandInServiceCollectionExtensions
    {
        private class Resolvers : ISiteDefinitionResolver, IContentLanguageAccessor, IContentTypeRepository { }

        public static IServiceCollection AddCmsStandIn(this IServiceCollection services)
        {
            services.AddSingleton<IContentRepository, ContentRepository>();
            services.AddSingleton<IContentProviderManager, ProviderMap>();
            services.AddSingleton<IdentityMappingService>();
            services.AddSingleton<IBlobFactory, MemoryBlobFactory>();
            services.AddSingleton<ServiceAccessor<SiteDefinition>>(() => new SiteDefinition());
            foreach (var type in new[] { typeof(LocalizationService), typeof(EditUrlResolver), typeof(UrlResolver), typeof(TemplateResolver), typeof(UIDescriptorRegistry), typeof(ISiteDefinitionResolver), typeof(IContentLanguageAccessor), typeof(IContentTypeRepository) })
            {
                services.AddSingleton(type, type.IsInterface ? typeof(Resolvers) : type);
            }
            return services;
        }
    }
}
