/*
 * Stand-in for the CMS framework types that src/ calls, blobs in memory.
 */
using System.Collections.Concurrent;
using EPiServer.ServiceLocation;

namespace EPiServer.Framework
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ModuleDependencyAttribute(params Type[] dependencies) : Attribute { }
}

namespace EPiServer.Framework.Initialization
{
    public interface IInitializableModule
    {
        void Initialize(InitializationEngine context);
        void Uninitialize(InitializationEngine context);
    }

    public interface IConfigurableModule
    {
        void ConfigureContainer(ServiceConfigurationContext context);
    }

    public class InitializationEngine(IServiceProvider services)
    {
        public ServiceLocationHelper Locate { get; } = new(services);
    }
}

namespace EPiServer.Framework.Localization
{
    public class LocalizationService { }
}

namespace EPiServer.Framework.Blobs
{
    public record Blob(Uri ID, byte[] Bytes)
    {
        public byte[] ReadAllBytes() => Bytes;
    }

    public interface IBlobFactory
    {
        Blob GetBlob(Uri id);
        Blob Save(Uri id, byte[] bytes);
    }

    public class MemoryBlobFactory : IBlobFactory
    {
        private readonly ConcurrentDictionary<Uri, Blob> _blobs = new();
        public Blob GetBlob(Uri id) => _blobs.GetValueOrDefault(id);
        public Blob Save(Uri id, byte[] bytes) => _blobs[id] = new Blob(id, bytes);
    }
}
