/*
 * Provides the host builder and fixtures that the messaging tests share. Build reproduces the
 * example's wiring, configured only by the given settings. AddInMemoryTransport wires one
 * transport instance as both transport and binder. The message types differ in their MessageRoute
 * settings, and the handlers differ in their MessageSubscribe settings. RecordingBinder and
 * RecordingTransport keep whatever they receive, so tests can assert on it.
 */
using Fake.DependencyInjection;
using Fake.Messaging.InMemory;
using Fake.Modularity;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Fake.Messaging.Tests;

/// <summary>
/// Loads FakeMessagingModule into a host as the example does; register runs between the module's
/// PreConfigureServices and ConfigureServices, where an application registers its classes.
/// </summary>
internal static class TestHost
{
    public static IHost Build(Action<IServiceCollection>? register = null, Dictionary<string, string?>? settings = null)
    {
        // DisableDefaults leaves out appsettings and environment sources, so only the settings
        // dictionary configures the host. With null settings, DefaultTopic falls back to
        // Fake.Exchange.Messaging, as the tests expect.
        var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings { DisableDefaults = true });
        builder.Configuration.AddInMemoryCollection(settings ?? []);
        // This is an instance registration, the form GetConfiguration looks for.
        builder.Services.AddSingleton<IConfiguration>(builder.Configuration);

        var module = new FakeMessagingModule();
        var context = new ServiceConfigurationContext(builder.Services);
        module.PreConfigureServices(context);
        register?.Invoke(builder.Services);
        module.ConfigureServices(context);
        return builder.Build();
    }

    /// <summary>
    /// Both interfaces resolve the one singleton, so bindings made at start match what is
    /// published.
    /// </summary>
    public static void AddInMemoryTransport(this IServiceCollection services)
    {
        services.AddSingleton<InMemoryMessageTransport>();
        services.AddSingleton<IPhysicalMessageTransport>(sp => sp.GetRequiredService<InMemoryMessageTransport>());
        services.AddSingleton<IMessageSubscribeBinder>(sp => sp.GetRequiredService<InMemoryMessageTransport>());
    }
}

[MessageRoute("order.placed")]
public sealed class OrderPlaced : Message
{
    /// <summary>
    /// Both properties are nullable, so the tests can publish an empty OrderPlaced.
    /// </summary>
    public string? OrderNo { get; init; }

    public string? Note { get; init; }
}

/// <summary>
/// The route sets every option that the resolver and envelope tests read back.
/// </summary>
[MessageRoute("paid", Topic = "Billing", TopicType = "fanout", PublisherConfirm = true)]
public sealed class InvoicePaid : Message
{
}

[MessageRoute("keyed")]
public sealed class KeyedMessage : Message
{
    public string? Key { get; init; }

    /// <summary>
    /// A null or empty Key falls back to the route name "keyed".
    /// </summary>
    public override string? GetRoutingKey() => this.Key;
}

/// <summary>
/// It has no MessageRoute attribute, so the resolver names it after the class.
/// </summary>
public sealed class PlainMessage : Message
{
}

/// <summary>
/// Tests register this as a singleton, so transient handlers created in per-delivery scopes share
/// one list.
/// </summary>
public sealed class ReceivedMessages
{
    public List<Message> Messages { get; } = [];
}

public sealed class OrderPlacedHandler : IMessageHandle<OrderPlaced>
{
    private readonly ReceivedMessages _received;

    public OrderPlacedHandler(ReceivedMessages received)
    {
        this._received = received;
    }

    public Task HandleAsync(OrderPlaced message, CancellationToken cancellationToken = default)
    {
        this._received.Messages.Add(message);
        return Task.CompletedTask;
    }
}

[MessageSubscribe("renamed", Group = "audit")]
public sealed class RenamedHandler : IMessageHandle<OrderPlaced>
{
    public Task HandleAsync(OrderPlaced message, CancellationToken cancellationToken = default) => Task.CompletedTask;
}

/// <summary>
/// Because it handles two message types, discovery uses each message's route name rather than
/// "ignored".
/// </summary>
[MessageSubscribe("ignored")]
public sealed class TwoTypeHandler : IMessageHandle<OrderPlaced>, IMessageHandle<InvoicePaid>
{
    public Task HandleAsync(OrderPlaced message, CancellationToken cancellationToken = default) => Task.CompletedTask;

    public Task HandleAsync(InvoicePaid message, CancellationToken cancellationToken = default) => Task.CompletedTask;
}

/// <summary>
/// The provider applies when its descriptor is bound at start. A binder must report "rabbit", in
/// any case.
/// </summary>
[MessageSubscribe(Provider = "rabbit")]
public sealed class RabbitHandler : IMessageHandle<InvoicePaid>
{
    public Task HandleAsync(InvoicePaid message, CancellationToken cancellationToken = default) => Task.CompletedTask;
}

public sealed class RecordingBinder : IMessageSubscribeBinder
{
    public RecordingBinder(string provider)
    {
        this.Provider = provider;
    }

    public string Provider { get; }

    public List<MessageSubscribeDescriptor> Bound { get; } = [];

    public void Bind(MessageSubscribeDescriptor descriptor) => this.Bound.Add(descriptor);
}

public sealed class RecordingTransport : IPhysicalMessageTransport
{
    private readonly bool _accepts;

    public RecordingTransport(bool accepts)
    {
        this._accepts = accepts;
    }

    public List<MessageEnvelope> Published { get; } = [];

    /// <summary>
    /// The answer is fixed, so tests can set which transport accepts a message without looking at
    /// the destination.
    /// </summary>
    public bool CanPublish(string destination) => this._accepts;

    public Task PublishAsync(MessageEnvelope envelope, CancellationToken cancellationToken = default)
    {
        this.Published.Add(envelope);
        return Task.CompletedTask;
    }
}
