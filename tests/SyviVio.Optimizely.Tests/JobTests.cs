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
using Xunit;

namespace SyviVio.Optimizely.Tests
{
    using Contracts;
    using Initializers;
    using Models;
    using SearchProviders;

    public class JobTests(WebApplicationFactory<Program> bank) : IClassFixture<WebApplicationFactory<Program>>
    {
        private ServiceProvider _services;
        private ContentProvider Provider => _services.GetRequiredService<IContentProviderManager>().ProviderMap.GetProvider("syvivio");

        private void Start(params string[] settings)
        {
            var configuration = new ConfigurationBuilder().AddCommandLine(["--SyviVio:AccessKey=demo-access", "--SyviVio:SecretKey=demo-secret", "--SyviVio:Endpoint=http://localhost/api-v1/", .. settings]).Build();
            var services = new ServiceCollection().AddSingleton<IConfiguration>(configuration).AddLogging().AddCmsStandIn();
            services.ConfigureHttpClientDefaults(b => b.ConfigurePrimaryHttpMessageHandler(() => bank.Server.CreateHandler()));
            new SyviVioInitializer().ConfigureContainer(new ServiceConfigurationContext(services));
            _services = services.BuildServiceProvider();
            new SyviVioInitializer().Initialize(new InitializationEngine(_services));
        }

        private List<ContentReference> Browse() => Provider.LoadChildrenReferences(Provider.EntryPoint).SelectMany(Provider.LoadChildrenReferences).ToList();

        [Fact]
        public void StartRegistersSearchOnlyProviderUntilUninitialize()
        {
            Start();
            Assert.Equal(ContentProviderCapabilities.Search, Provider.Capabilities);
            new SyviVioInitializer().Uninitialize(new InitializationEngine(_services));
            Assert.Null(Provider);
        }

        [Fact]
        public void InvalidOptionsReportEveryBrokenRule()
        {
            var error = Assert.Throws<OptionsValidationException>(() => Start("--SyviVio:AccessKey=", "--SyviVio:DownloadVariant=Original", "--SyviVio:DownloadQueueSize=0"));
            Assert.Equal(3, error.Failures.Count());
        }

        [Fact]
        public void BrowsingListsAlbumImagesWithThumbnails()
        {
            Start();
            var images = Browse().Select(l => (SyviVioImage)Provider.LoadContent(l)).ToList();
            Assert.Equal(["Forest lake", "Mountain sunrise", "Harbour at night", "Old town sunrise"], images.Select(i => i.Name));
            Assert.DoesNotContain(null, images.Select(i => i.Thumbnail));
        }

        [Fact]
        public void SearchFindsOnlyBrowsedImages()
        {
            Start();
            var search = ActivatorUtilities.CreateInstance<SyviVioSearchProvider>(_services);
            Assert.Empty(search.Search(new Query("sunrise")));
            Browse();
            Assert.Equal(["Mountain sunrise", "Old town sunrise"], search.Search(new Query("sunrise")).Select(r => r.Title));
        }

        [Fact]
        public async Task DownloadStoresConfiguredVariant()
        {
            Start("--SyviVio:DownloadVariant=lowres");
            await _services.GetRequiredService<IHostedService>().StartAsync(default);
            var link = Browse()[0];
            for (var i = 0; i < 50 && ((SyviVioImage)Provider.LoadContent(link)).BinaryData == null; i++)
            {
                await Task.Delay(100);
            }
            Assert.Equal(File.ReadAllBytes("data/n1-lowres.png"), ((SyviVioImage)Provider.LoadContent(link)).BinaryData.ReadAllBytes());
        }

        [Fact]
        public async Task ClientReturnsNullWhenTheBankRefusesTheKeys()
        {
            Start("--SyviVio:SecretKey=wrong");
            Assert.Null(await _services.GetRequiredService<ISyviVioHttpClient>().GetAlbumListAsync(default));
        }
    }
}
