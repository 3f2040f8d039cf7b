// Stand-in for the modular framework that loads modules: only what FakeMessagingModule calls.
using Microsoft.Extensions.DependencyInjection;

namespace Fake.Modularity;

/// <summary>
/// Base of a module; the host calls PreConfigureServices on every module before ConfigureServices.
/// </summary>
public abstract class FakeModule
{
    public virtual void PreConfigureServices(ServiceConfigurationContext context)
    {
    }

    public virtual void ConfigureServices(ServiceConfigurationContext context)
    {
    }
}

/// <summary>
/// What a module configures: the host's service collection.
/// </summary>
public sealed class ServiceConfigurationContext
{
    public ServiceConfigurationContext(IServiceCollection services)
    {
        ArgumentNullException.ThrowIfNull(services);
        this.Services = services;
    }

    public IServiceCollection Services { get; }
}
