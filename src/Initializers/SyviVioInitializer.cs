/*
 * Hooks the integration into CMS startup. ConfigureContainer binds and validates the options, then
 * registers the cache, the download queue with its hosted worker, the scoped services and the
 * typed HTTP client. Initialize then configures the content provider with an entry point and
 * search-only capability and adds it to the provider map under "syvivio". Uninitialize removes it
 * again. That key must stay the same as the one the search provider and identity mappings use.
 */
using EPiServer.Core;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Modules;
using EPiServer.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http.Headers;
using System.Reflection;
using SyviVio.Optimizely.Contracts;
using SyviVio.Optimizely.ContentProviders;
using SyviVio.Optimizely.HostedServices;
using SyviVio.Optimizely.HttpClients;
using SyviVio.Optimizely.Options;
using SyviVio.Optimizely.Services;
namespace SyviVio.Optimizely.Initializers
{
    /// <summary>
    /// The dependency makes the CMS web initialization module run before this one.
    /// </summary>
    [ModuleDependency(typeof(EPiServer.Web.InitializationModule))]
    public class SyviVioInitializer : IInitializableModule, IConfigurableModule
    {
        public void ConfigureContainer(ServiceConfigurationContext context)
        {
            var services = context.Services;
            // A temporary provider is built here only to read configuration before the container
            // is complete, and disposed when this method ends.
            using var provider = services.BuildServiceProvider();
            var configuration = provider.GetRequiredService<IConfiguration>();
            // Binds the "SyviVio" section. Validation, including the options' Validate method,
            // runs when the options value is first read, and any failure throws at that point.
            services.AddOptions<SyviVioOptions>()
                .Bind(configuration.GetSection("SyviVio"))
                .ValidateDataAnnotations();
            // TryAdd keeps any TimeProvider the host registered earlier, such as a test clock.
            services.TryAddSingleton(TimeProvider.System);
            services.AddMemoryCache();
            // There is one queue instance for the whole application, so every scope that resolves
            // it gets the same instance.
            services.AddSingleton<ISyviVioAssetDownloadQueue, SyviVioAssetDownloadQueue>();
            services.AddHostedService<SyviVioAssetDownloadQueueHostedService>();
            services.AddScoped<ISyviVioAssetDownloader, SyviVioAssetDownloader>();
            services.AddScoped<ISyviVioContentProvider, SyviVioContentProvider>();
            services.AddScoped<ISyviVioFactory, SyviVioFactory>();
            services.AddScoped<ISyviVioBlobFactory, SyviVioBlobFactory>();
            services.Configure<ProtectedModuleOptions>(protectedModules =>
            {
                // The case-insensitive name check stops a second entry when the host already
                // declares this module.
                if (!protectedModules.Items.Any(i => i.Name.Equals("SyviVio.Optimizely", StringComparison.OrdinalIgnoreCase)))
                {
                    protectedModules.Items.Add(new ModuleDetails
                    {
                        Name = "SyviVio.Optimizely",
                        Assemblies = { "SyviVio.Optimizely" },
                    });
                }
            });

            // The factory builds the client itself, so the base address and default headers are
            // set on every HttpClient it is given.
            services.AddHttpClient<ISyviVioHttpClient, SyviVioHttpClient>((httpClient, provider) =>
            {
                var version = Assembly.GetExecutingAssembly().GetName().Version;
                var options = provider.GetRequiredService<IOptions<SyviVioOptions>>();
                var timeProvider = provider.GetRequiredService<TimeProvider>();
                // Reading options.Value here triggers validation, and a malformed Endpoint throws
                // while the URI is built.
                httpClient.BaseAddress = new Uri(options.Value.Endpoint);
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // If the assembly has no version, the header carries the product name alone.
                httpClient.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("SyviVio.Optimizely", version?.ToString()));
                var logger = provider.GetRequiredService<ILogger<SyviVioHttpClient>>();
                return new SyviVioHttpClient(httpClient, timeProvider, options, logger);
            });
        }
        public void Initialize(InitializationEngine context)
        {
            // The service is cast to the concrete class because Initialize and GetEntryPoint are
            // called on it. A missing registration or a different implementation gives null and
            // skips setup.
            var provider = context.Locate.Advanced.GetService<ISyviVioContentProvider>() as SyviVioContentProvider;
            if (provider == null)
            {
                var logger = context.Locate.Advanced.GetRequiredService<ILogger<SyviVioInitializer>>();
                logger.LogWarning("SyviVio content provider not found. Skipping initialization.");
                return;
            }
            var folder = provider.GetEntryPoint("syvivio");
            var contentProviderManager = context.Locate.Advanced.GetRequiredService<IContentProviderManager>();
            // The "entryPoint" and "capabilities" keys configure the provider base class. Granting
            // only Search leaves out the create and edit capabilities.
            var properties = new NameValueCollection
            {
                { "entryPoint", folder.ContentLink.ToString() },
                { "capabilities", nameof(ContentProviderCapabilities.Search) }
            };
            // The provider must be initialized before it is added, because the map registers it
            // under the name set here.
            provider.Initialize("syvivio", properties);
            contentProviderManager.ProviderMap.AddProvider(provider);
        }

        public void Uninitialize(InitializationEngine context)
        {
            var contentProviderManager = context.Locate.Advanced.GetRequiredService<IContentProviderManager>();
            // Removes the provider by the same "syvivio" key used at registration.
            contentProviderManager.ProviderMap.RemoveProvider("syvivio");
        }
    }
}
