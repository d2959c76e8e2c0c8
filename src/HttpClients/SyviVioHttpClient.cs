/*
 * Calls the image bank with key, timestamp and HMAC-SHA256 signature; a failed answer gives null.
 */
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Logging;
namespace SyviVio.Optimizely.HttpClients
{
    public class SyviVioHttpClient(HttpClient httpClient, TimeProvider timeProvider, IOptions<SyviVioOptions> options, ILogger<SyviVioHttpClient> logger) : ISyviVioHttpClient
    {
        public async Task<ICollection<SyviVioAlbum>> GetAlbumListAsync(CancellationToken cancellationToken) =>
            await GetAsync("albums", c => c.ReadFromJsonAsync<List<SyviVioAlbum>>(cancellationToken), cancellationToken);

        public Task<SyviVioAlbumContent> GetAlbumContentAsync(string albumId, CancellationToken cancellationToken) =>
            GetAsync($"albums/{albumId}", c => c.ReadFromJsonAsync<SyviVioAlbumContent>(cancellationToken), cancellationToken);

        public Task<byte[]> GetImageAsync(string imageId, string variant, CancellationToken cancellationToken) =>
            GetAsync($"images/{imageId}/{variant}", c => c.ReadAsByteArrayAsync(cancellationToken), cancellationToken);

        public Task<byte[]> GetPreviewAsync(string imageId, CancellationToken cancellationToken) =>
            GetImageAsync(imageId, "preview", cancellationToken);

        public async Task<ICollection<SyviVioAsset>> SearchAsync(string searchString, CancellationToken cancellationToken) =>
            await GetAsync($"search?q={Uri.EscapeDataString(searchString ?? "")}", c => c.ReadFromJsonAsync<List<SyviVioAsset>>(cancellationToken), cancellationToken);

        private async Task<T> GetAsync<T>(string path, Func<HttpContent, Task<T>> read, CancellationToken cancellationToken) where T : class
        {
            var timestamp = timeProvider.GetUtcNow().ToUnixTimeSeconds().ToString();
            var signature = HMACSHA256.HashData(Encoding.UTF8.GetBytes(options.Value.SecretKey), Encoding.UTF8.GetBytes($"{options.Value.AccessKey}:{timestamp}"));
            using var request = new HttpRequestMessage(HttpMethod.Get, path);
            request.Headers.Add("X-SyviVio-Key", options.Value.AccessKey);
            request.Headers.Add("X-SyviVio-Timestamp", timestamp);
            request.Headers.Add("X-SyviVio-Signature", Convert.ToHexString(signature));
            using var response = await httpClient.SendAsync(request, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                logger.LogError("SyviVio request {Path} failed with {StatusCode}", path, (int)response.StatusCode);
                return null;
            }
            return await read(response.Content);
        }
    }
}
