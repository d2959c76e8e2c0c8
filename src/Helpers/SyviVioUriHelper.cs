/*
 * Mapping paths: "folder/{albumId}" for albums, "image/{folderId}/{albumId}/{assetId}" for images.
 */
namespace SyviVio.Optimizely.Helpers
{
    public static class SyviVioUriHelper
    {
        public static string GetFolderUri(string albumId) => $"folder/{albumId}";

        public static string GetImageUri(ContentReference folderLink, string albumId, SyviVioAsset asset) =>
            $"image/{folderLink.ID}/{albumId}/{asset.Id}";

        public static string[] GetSegments(MappedIdentity mappedIdentity) =>
            mappedIdentity.ExternalIdentifier.AbsolutePath.Trim('/').Split('/');

        public static SyviVioResourceType GetResourceType(MappedIdentity mappedIdentity) =>
            Enum.TryParse<SyviVioResourceType>(GetSegments(mappedIdentity)[0], true, out var type) ? type : SyviVioResourceType.Unknown;

        public static string GetAlbumId(MappedIdentity mappedIdentity) =>
            GetResourceType(mappedIdentity) == SyviVioResourceType.Folder ? GetSegments(mappedIdentity)[1] : null;
    }
}
