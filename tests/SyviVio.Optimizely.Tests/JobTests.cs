/*
 * One test a job, through SyviVioInitializer with the stand-in CMS and the stand-in bank.
 */
using EPiServer.Core;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Search;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using SyviVio.Optimizely.Contracts;
using SyviVio.Optimizely.Initializers;
using SyviVio.Optimizely.Models;
using SyviVio.Optimizely.SearchProviders;
using Xunit;

namespace SyviVio.Optimizely.Tests
{
    public class JobTests(WebApplicationFactory<Program> bank) : IClassFixture<WebApplicationFactory<Program>>
    {
        private ServiceProvider Start(string key = "SyviVio:SecretKey", string value = "demo-secret")
        {
            var settings = new Dictionary<string, string> { ["SyviVio:AccessKey"] = "demo-access", ["SyviVio:SecretKey"] = "demo-secret", ["SyviVio:Endpoint"] = "http://localhost/api-v1/", [key] = value };
            var services = new ServiceCollection().AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(settings).Build()).AddLogging().AddCmsStandIn();
            services.ConfigureHttpClientDefaults(b => b.ConfigurePrimaryHttpMessageHandler(() => bank.Server.CreateHandler()));
            new SyviVioInitializer().ConfigureContainer(new ServiceConfigurationContext(services));
            var provider = services.BuildServiceProvider();
            new SyviVioInitializer().Initialize(new InitializationEngine(provider));
            return provider;
        }

        private static ContentProvider Registered(ServiceProvider services) => services.GetRequiredService<IContentProviderManager>().ProviderMap.GetProvider("syvivio");

        private static List<ContentReference> Browse(ContentProvider provider) => provider.LoadChildrenReferences(provider.EntryPoint).SelectMany(provider.LoadChildrenReferences).ToList();

        [Fact]
        public void StartRegistersSearchOnlyProviderUntilUninitialize()
        {
            using var services = Start();
            Assert.Equal(ContentProviderCapabilities.Search, Registered(services).Capabilities);
            new SyviVioInitializer().Uninitialize(new InitializationEngine(services));
            Assert.Null(Registered(services));
        }

        [Fact]
        public void InvalidOptionsReportEveryBrokenRule()
        {
            var error = Assert.Throws<OptionsValidationException>(() => Start("SyviVio:DownloadQueueSize", "0"));
            Assert.Contains("DownloadQueueSize", error.Message);
        }

        [Fact]
        public void BrowsingListsAlbumImagesWithThumbnails()
        {
            using var services = Start();
            var provider = Registered(services);
            var images = Browse(provider).Select(l => (SyviVioImage)provider.LoadContent(l)).ToList();
            Assert.Equal(["Forest lake", "Mountain sunrise", "Harbour at night", "Old town sunrise"], images.Select(i => i.Name));
            Assert.All(images, i => Assert.NotNull(i.Thumbnail));
        }

        [Fact]
        public void SearchFindsOnlyBrowsedImages()
        {
            using var services = Start();
            var search = ActivatorUtilities.CreateInstance<SyviVioSearchProvider>(services);
            Assert.Empty(search.Search(new Query("sunrise")));
            Browse(Registered(services));
            Assert.Equal(["Mountain sunrise", "Old town sunrise"], search.Search(new Query("sunrise")).Select(r => r.Title));
        }

        [Fact]
        public async Task DownloadStoresConfiguredVariant()
        {
            using var services = Start("SyviVio:DownloadVariant", "lowres");
            await services.GetRequiredService<IHostedService>().StartAsync(default);
            var provider = Registered(services);
            var link = Browse(provider)[0];
            for (var i = 0; i < 50 && ((SyviVioImage)provider.LoadContent(link)).BinaryData == null; i++)
            {
                await Task.Delay(100);
            }
            Assert.Equal(File.ReadAllBytes("data/n1-lowres.png"), ((SyviVioImage)provider.LoadContent(link)).BinaryData.ReadAllBytes());
        }

        [Fact]
        public async Task ClientReturnsNullWhenTheBankRefusesTheKeys()
        {
            using var services = Start("SyviVio:SecretKey", "wrong");
            Assert.Null(await services.GetRequiredService<ISyviVioHttpClient>().GetAlbumListAsync(default));
        }
    }
}
