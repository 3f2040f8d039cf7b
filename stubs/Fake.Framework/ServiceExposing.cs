// Stand-in for the modular framework that loads modules: only what FakeMessagingModule calls.
namespace Fake.DependencyInjection;

/// <summary>
/// A service type a class is registered under; equal by value.
/// </summary>
public sealed record ServiceIdentifier(Type ServiceType);

/// <summary>
/// Handed to each exposing action while a class is registered; the action may add to
/// <see cref="ExposedServices"/>.
/// </summary>
public sealed class OnServiceExposingContext
{
    public OnServiceExposingContext(Type implementationType)
    {
        ArgumentNullException.ThrowIfNull(implementationType);
        this.ImplementationType = implementationType;
    }

    public Type ImplementationType { get; }

    public List<ServiceIdentifier> ExposedServices { get; } = [];
}

/// <summary>
/// Holds one object in a service collection, so that it can be shared while modules configure it.
/// </summary>
public sealed class ObjectAccessor<T>
    where T : class
{
    public T? Value { get; set; }
}

public static class ServiceIdentifierCollectionExtensions
{
    /// <summary>
    /// Adds the identifier unless an equal one is already there; returns whether it was added.
    /// </summary>
    public static bool TryAdd(this ICollection<ServiceIdentifier> services, ServiceIdentifier identifier)
    {
        ArgumentNullException.ThrowIfNull(identifier);
        if (services.Contains(identifier))
        {
            return false;
        }

        services.Add(identifier);
        return true;
    }
}
