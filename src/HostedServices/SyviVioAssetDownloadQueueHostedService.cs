/*
 * Takes queued images while the host runs and downloads each in a scope of its own. A failed
 * download is logged and the next item is taken; stopping the host ends the loop.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using SyviVio.Optimizely.Contracts;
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
