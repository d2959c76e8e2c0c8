/*
 * Builds image content for a bank asset under a mapped identity.
 */
using EPiServer.Core;
using SyviVio.Optimizely.Models;
using SyviVio.Optimizely.ServiceModels;

namespace SyviVio.Optimizely.Contracts
{
    public interface ISyviVioFactory
    {
        Task<SyviVioImage> CreateSyviVioImageAsync(ContentReference entryPoint, string providerKey, MappedIdentity mappedIdentity, SyviVioAsset asset, CancellationToken cancellationToken);
    }
}
