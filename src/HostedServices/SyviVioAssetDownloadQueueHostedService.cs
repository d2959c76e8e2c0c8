/*
 * Downloads queued images, each in its own scope, until the host stops; failures are logged.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
namespace SyviVio.Optimizely.HostedServices
{
    public class SyviVioAssetDownloadQueueHostedService(ISyviVioAssetDownloadQueue queue, IServiceScopeFactory scopeFactory, ILogger<SyviVioAssetDownloadQueueHostedService> logger) : BackgroundService
    {
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                var item = await queue.DequeueAsync(stoppingToken);
                try
                {
                    await using var scope = scopeFactory.CreateAsyncScope();
                    await scope.ServiceProvider.GetRequiredService<ISyviVioAssetDownloader>().DownloadAsync(item, stoppingToken);
                }
                catch (Exception ex) when (!stoppingToken.IsCancellationRequested)
                {
                    logger.LogError(ex, "Download of SyviVio asset {AssetId} failed", item.Asset.Id);
                }
            }
        }
    }
}
