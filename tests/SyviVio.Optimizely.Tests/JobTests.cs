/*
 * One test a job, each through SyviVioInitializer with the stand-in CMS and the stand-in bank.
 */
using EPiServer.Core;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Search;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SyviVio.Optimizely.Contracts;
using SyviVio.Optimizely.Initializers;
using SyviVio.Optimizely.Models;
using SyviVio.Optimizely.SearchProviders;
using Xunit;

namespace SyviVio.Optimizely.Tests
{
    public class JobTests(WebApplicationFactory<Program> bank) : IClassFixture<WebApplicationFactory<Program>>
    {
        private ServiceProvider Start(params string[] settings)
        {
            var values = new Dictionary<string, string> { ["SyviVio:AccessKey"] = "demo-access", ["SyviVio:SecretKey"] = "demo-secret", ["SyviVio:Endpoint"] = "http://localhost/api-v1/" };
            foreach (var setting in settings)
            {
                values[setting.Split('=')[0]] = setting.Split('=')[1];
            }
            var services = new ServiceCollection().AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(values).Build()).AddLogging().AddCmsStandIn();
            services.ConfigureHttpClientDefaults(b => b.ConfigurePrimaryHttpMessageHandler(() => bank.Server.CreateHandler()));
            new SyviVioInitializer().ConfigureContainer(new ServiceConfigurationContext(services));
            var provider = services.BuildServiceProvider();
            new SyviVioInitializer().Initialize(new InitializationEngine(provider));
            return provider;
        }

        private static ContentProvider Registered(ServiceProvider services) =>
            services.GetRequiredService<IContentProviderManager>().ProviderMap.GetProvider("syvivio");

        private static List<SyviVioImage> Browse(ContentProvider provider) =>
            provider.LoadChildrenReferences(provider.EntryPoint).SelectMany(provider.LoadChildrenReferences).Select(l => (SyviVioImage)provider.LoadContent(l)).ToList();

        [Fact]
        public void StartRegistersSearchOnlyProviderAndUninitializeRemovesIt()
        {
            using var services = Start();
            var provider = Registered(services);
            Assert.Equal(ContentProviderCapabilities.Search, provider.Capabilities);
            Assert.Equal("syvivio", provider.Name);
            new SyviVioInitializer().Uninitialize(new InitializationEngine(services));
            Assert.Null(Registered(services));
        }

        [Fact]
        public void InvalidOptionsReportEveryBrokenRule()
        {
            var error = Assert.Throws<OptionsValidationException>(() => Start("SyviVio:AccessKey=", "SyviVio:DownloadVariant=Original", "SyviVio:DownloadQueueSize=0"));
            Assert.Equal(3, error.Failures.Count());
        }

        [Fact]
        public void BrowsingListsAlbumImagesWithThumbnails()
        {
            using var services = Start();
            var provider = Registered(services);
            var albums = provider.LoadChildrenReferences(provider.EntryPoint).Select(provider.LoadContent);
            Assert.Equal(["Nature", "City"], albums.Select(a => a.Name));
            var images = Browse(provider);
            Assert.Equal(["Forest lake", "Mountain sunrise", "Harbour at night", "Old town sunrise"], images.Select(i => i.Name));
            Assert.All(images, i => Assert.NotEmpty(i.Thumbnail.ReadAllBytes()));
        }

        [Fact]
        public void SearchFindsOnlyBrowsedImages()
        {
            using var services = Start();
            var search = ActivatorUtilities.CreateInstance<SyviVioSearchProvider>(services);
            Assert.Empty(search.Search(new Query("sunrise")));
            Browse(Registered(services));
            Assert.Equal(["Mountain sunrise", "Old town sunrise"], search.Search(new Query("sunrise")).Select(r => r.Title));
            Assert.Empty(search.Search(new Query("zebra")));
        }

        [Fact]
        public async Task DownloadStoresConfiguredVariant()
        {
            using var services = Start("SyviVio:DownloadVariant=lowres");
            var worker = services.GetRequiredService<IHostedService>();
            await worker.StartAsync(default);
            var provider = Registered(services);
            var link = provider.LoadChildrenReferences(provider.LoadChildrenReferences(provider.EntryPoint)[0])[0];
            for (var i = 0; i < 50 && ((SyviVioImage)provider.LoadContent(link)).BinaryData == null; i++)
            {
                await Task.Delay(100);
            }
            await worker.StopAsync(default);
            var expected = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data", "n1-lowres.png"));
            Assert.Equal(expected, ((SyviVioImage)provider.LoadContent(link)).BinaryData.ReadAllBytes());
        }

        [Fact]
        public async Task ClientReturnsNullWhenTheBankRefusesTheKeys()
        {
            using var good = Start();
            Assert.Equal(2, (await good.GetRequiredService<ISyviVioHttpClient>().GetAlbumListAsync(default)).Count);
            using var wrong = Start("SyviVio:SecretKey=wrong");
            Assert.Null(await wrong.GetRequiredService<ISyviVioHttpClient>().GetAlbumListAsync(default));
        }
    }
}
