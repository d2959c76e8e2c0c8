/*
 * Builds image content for a bank asset under a mapped identity.
 */

namespace SyviVio.Optimizely.Contracts
{
    public interface ISyviVioFactory
    {
        Task<SyviVioImage> CreateSyviVioImageAsync(ContentReference entryPoint, string providerKey, MappedIdentity mappedIdentity, SyviVioAsset asset, CancellationToken cancellationToken);
    }
}
