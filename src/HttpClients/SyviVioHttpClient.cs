/*
 * Calls the image bank with paths relative to the configured base address. Every request carries
 * the access key, a timestamp from the TimeProvider and an HMAC-SHA256 signature of both made with
 * the secret key. A failed answer is logged and gives null.
 */
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using SyviVio.Optimizely.Contracts;
using SyviVio.Optimizely.Options;
using SyviVio.Optimizely.ServiceModels;
namespace SyviVio.Optimizely.HttpClients
{
    public class SyviVioHttpClient(HttpClient httpClient, TimeProvider timeProvider, IOptions<SyviVioOptions> options, ILogger<SyviVioHttpClient> logger) : ISyviVioHttpClient
    {
        private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web) { Converters = { new JsonStringEnumConverter() } };

        public async Task<ICollection<SyviVioAlbum>> GetAlbumListAsync(CancellationToken cancellationToken) =>
            await GetJsonAsync<List<SyviVioAlbum>>("albums", cancellationToken);

        public Task<SyviVioAlbumContent> GetAlbumContentAsync(string albumId, CancellationToken cancellationToken) =>
            GetJsonAsync<SyviVioAlbumContent>($"albums/{albumId}", cancellationToken);

        public Task<byte[]> GetImageAsync(string imageId, string variant, CancellationToken cancellationToken) =>
            GetBytesAsync($"images/{imageId}/{variant}", cancellationToken);

        public Task<byte[]> GetPreviewAsync(string imageId, CancellationToken cancellationToken) =>
            GetBytesAsync($"images/{imageId}/preview", cancellationToken);

        public async Task<ICollection<SyviVioAsset>> SearchAsync(string searchString, CancellationToken cancellationToken) =>
            await GetJsonAsync<List<SyviVioAsset>>($"search?q={Uri.EscapeDataString(searchString ?? "")}", cancellationToken);

        private async Task<T> GetJsonAsync<T>(string path, CancellationToken cancellationToken) where T : class
        {
            using var response = await SendAsync(path, cancellationToken);
            return response == null ? null : await response.Content.ReadFromJsonAsync<T>(JsonOptions, cancellationToken);
        }

        private async Task<byte[]> GetBytesAsync(string path, CancellationToken cancellationToken)
        {
            using var response = await SendAsync(path, cancellationToken);
            return response == null ? null : await response.Content.ReadAsByteArrayAsync(cancellationToken);
        }

        private async Task<HttpResponseMessage> SendAsync(string path, CancellationToken cancellationToken)
        {
            var timestamp = timeProvider.GetUtcNow().ToUnixTimeSeconds().ToString();
            var signature = HMACSHA256.HashData(Encoding.UTF8.GetBytes(options.Value.SecretKey), Encoding.UTF8.GetBytes($"{options.Value.AccessKey}:{timestamp}"));
            var request = new HttpRequestMessage(HttpMethod.Get, path);
            request.Headers.Add("X-SyviVio-Key", options.Value.AccessKey);
            request.Headers.Add("X-SyviVio-Timestamp", timestamp);
            request.Headers.Add("X-SyviVio-Signature", Convert.ToHexString(signature));
            var response = await httpClient.SendAsync(request, cancellationToken);
            if (response.IsSuccessStatusCode)
            {
                return response;
            }
            logger.LogError("SyviVio request {Path} failed with {StatusCode}", path, (int)response.StatusCode);
            response.Dispose();
            return null;
        }
    }
}
