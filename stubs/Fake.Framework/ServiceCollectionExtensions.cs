// Stand-in for the modular framework that loads modules: only what FakeMessagingModule calls.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Fake.DependencyInjection;

/// <summary>
/// The framework's registration calls over a module's <see cref="IServiceCollection"/>.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Records an action that runs for every class registered afterwards through
    /// <see cref="AddExposedTransient{TImplementation}"/>.
    /// </summary>
    public static void OnServiceExposing(this IServiceCollection services, Action<OnServiceExposingContext> action)
    {
        ArgumentNullException.ThrowIfNull(action);
        GetExposingActions(services).Add(action);
    }

    /// <summary>
    /// Registers a class as the framework registers a module's classes: exposed under itself, run
    /// through every recorded exposing action, then added as transient under each exposed service.
    /// </summary>
    public static IServiceCollection AddExposedTransient<TImplementation>(this IServiceCollection services)
        where TImplementation : class
    {
        var context = new OnServiceExposingContext(typeof(TImplementation));
        context.ExposedServices.TryAdd(new ServiceIdentifier(typeof(TImplementation)));
        foreach (var action in GetExposingActions(services))
        {
            action(context);
        }

        foreach (var exposed in context.ExposedServices)
        {
            services.AddTransient(exposed.ServiceType, typeof(TImplementation));
        }

        return services;
    }

    /// <summary>
    /// The accessor kept in the collection; the first call adds it, later calls return the same one.
    /// </summary>
    public static ObjectAccessor<T> GetOrAddObjectAccessor<T>(this IServiceCollection services)
        where T : class
    {
        if (services.FirstOrDefault(d => d.ServiceType == typeof(ObjectAccessor<T>))?.ImplementationInstance
            is ObjectAccessor<T> existing)
        {
            return existing;
        }

        var accessor = new ObjectAccessor<T>();
        services.AddSingleton(accessor);
        return accessor;
    }

    /// <summary>
    /// The configuration the host registered in the collection as an instance.
    /// </summary>
    public static IConfiguration GetConfiguration(this IServiceCollection services)
    {
        return services.Where(d => d.ServiceType == typeof(IConfiguration))
                   .Select(d => d.ImplementationInstance)
                   .OfType<IConfiguration>()
                   .LastOrDefault()
               ?? throw new InvalidOperationException("No IConfiguration instance is registered in the service collection.");
    }

    private static List<Action<OnServiceExposingContext>> GetExposingActions(IServiceCollection services)
    {
        return services.GetOrAddObjectAccessor<List<Action<OnServiceExposingContext>>>().Value ??= [];
    }
}
