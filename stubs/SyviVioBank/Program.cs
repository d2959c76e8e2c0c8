/*
 * Stand-in for the SyviVio image bank: serves data/ under /api-v1/ to correctly signed requests.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

var app = WebApplication.CreateBuilder(args).Build();
var dataPath = Path.Combine(AppContext.BaseDirectory, "data");
var albums = JsonSerializer.Deserialize<List<Album>>(File.ReadAllText(Path.Combine(dataPath, "albums.json")), JsonSerializerOptions.Web);
var assets = albums.SelectMany(a => a.Assets.Select(x => x with { AlbumId = a.Id })).ToList();
var accessKey = app.Configuration["Bank:AccessKey"];
var secretKey = app.Configuration["Bank:SecretKey"];

var api = app.MapGroup("/api-v1").AddEndpointFilter((context, next) =>
{
    var headers = context.HttpContext.Request.Headers;
    var timestamp = headers["X-SyviVio-Timestamp"].ToString();
    var expected = Convert.ToHexString(HMACSHA256.HashData(Encoding.UTF8.GetBytes(secretKey), Encoding.UTF8.GetBytes($"{accessKey}:{timestamp}")));
    return headers["X-SyviVio-Key"] == accessKey && headers["X-SyviVio-Signature"] == expected
        ? next(context)
        : ValueTask.FromResult<object>(Results.Unauthorized());
});
api.MapGet("/albums", () => albums.Select(a => new { a.Id, a.Name }));
api.MapGet("/albums/{id}", (string id) => new { Status = albums.Any(a => a.Id == id) ? Status.Success : Status.Error, Assets = assets.Where(x => x.AlbumId == id) });
api.MapGet("/images/{id}/{variant}", (string id, string variant) =>
{
    var file = Path.Combine(dataPath, $"{id}-{variant}.png");
    return File.Exists(file) ? Results.File(file, "image/png") : Results.NotFound();
});
api.MapGet("/search", (string q) => assets.Where(x => x.Name.Contains(q ?? "", StringComparison.OrdinalIgnoreCase)));
app.Run();

enum Status { Success, Error }
record Album(string Id, string Name, List<Asset> Assets);
record Asset(string Id, string Name, string AlbumId);
public partial class Program { }
