/*
 * Checks what FakeMessagingModule registers and how started hosts behave. The tests cover the
 * default services, registrations made earlier that the module keeps, handler discovery through
 * AddExposedTransient, choosing a binder by provider at StartAsync, and binding and checking
 * MessagingOptions. Every host comes from TestHost.Build, so application registrations fall
 * between the module's two configure steps.
 */
using Fake.DependencyInjection;
using Fake.Messaging.Admin;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;

namespace Fake.Messaging.Tests;

public sealed class ModuleTests
{
    [Fact]
    public void ConfigureServices_WiresDefaults()
    {
        // With nothing registered, the module supplies a publisher, a resolver, a serializer and
        // null inbox, outbox and admin stores.
        using var host = TestHost.Build();
        var services = host.Services;

        Assert.IsType<DirectMessagePublisher>(services.GetRequiredService<IMessagePublisher>());
        Assert.IsType<DefaultMessageRouteResolver>(services.GetRequiredService<IMessageRouteResolver>());
        Assert.Same(SystemTextJsonMessageBodySerializer.Instance, services.GetRequiredService<IMessageBodySerializer>());
        Assert.Same(NullMessageInbox.Instance, services.GetRequiredService<IMessageInbox>());
        Assert.Same(NullMessageOutboxDispatcher.Instance, services.GetRequiredService<IMessageOutboxDispatcher>());
        Assert.Same(NullMessageOutboxAdminStore.Instance, services.GetRequiredService<IMessageOutboxAdminStore>());
        Assert.Same(NullMessageInboxAdminStore.Instance, services.GetRequiredService<IMessageInboxAdminStore>());
    }

    [Fact]
    public void ConfigureServices_KeepsImplementationsRegisteredBefore()
    {
        var serializer = new SystemTextJsonMessageBodySerializer();
        var inbox = new InboxBackend();
        // These are registered before ConfigureServices, and the module keeps them instead of
        // replacing them.
        using var host = TestHost.Build(services =>
        {
            services.AddSingleton<IMessageBodySerializer>(serializer);
            services.AddSingleton<IMessageInbox>(inbox);
        });

        Assert.Same(serializer, host.Services.GetRequiredService<IMessageBodySerializer>());
        Assert.Same(inbox, host.Services.GetRequiredService<IMessageInbox>());
    }

    [Fact]
    public void Discovery_DescribesHandlersRegisteredThroughTheFramework()
    {
        using var host = TestHost.Build(services =>
        {
            services.AddExposedTransient<RenamedHandler>();
            services.AddExposedTransient<TwoTypeHandler>();
        });

        // Handlers are resolvable as IMessageHandle<OrderPlaced> in registration order, because
        // AddExposedTransient ran the module's exposing action.
        Assert.Equal(
            [typeof(RenamedHandler), typeof(TwoTypeHandler)],
            host.Services.GetServices<IMessageHandle<OrderPlaced>>().Select(h => h.GetType()));
        var descriptors = host.Services.GetRequiredService<MessageSubscribeFinder>().FindAll();

        // OrderPlaced has no Topic and no DefaultTopic is set, so the topic is
        // Fake.Exchange.Messaging. Name and Group come from the handler's MessageSubscribe.
        var renamed = Assert.Single(descriptors, d => d.HandlerType == typeof(RenamedHandler));
        Assert.Equal(
            (typeof(OrderPlaced), "renamed", "Fake.Exchange.Messaging", "audit"),
            (renamed.MessageType, renamed.Name, renamed.Topic, renamed.Group));

        // Descriptor order is not part of the contract, so the test sorts by Name.
        var twoTypes = descriptors.Where(d => d.HandlerType == typeof(TwoTypeHandler))
            .OrderBy(d => d.Name)
            .Select(d => (d.MessageType, d.Name, d.Topic, d.Group));
        // TwoTypeHandler handles two message types, so its "ignored" name is not used. Each
        // descriptor takes the message's route name, and its Group equals that name.
        Assert.Equal(
            [
                (typeof(OrderPlaced), "order.placed", "Fake.Exchange.Messaging", "order.placed"),
                (typeof(InvoicePaid), "paid", "Billing", "paid"),
            ],
            twoTypes);
    }

    [Fact]
    public async Task Start_BindsEveryDescriptorToTheOnlyBinder()
    {
        // A binder is chosen only by its Provider, here "Solo", and a single binder receives every
        // descriptor.
        var binder = new RecordingBinder("Solo");
        using var host = TestHost.Build(services =>
        {
            services.AddExposedTransient<TwoTypeHandler>();
            services.AddSingleton<IMessageSubscribeBinder>(binder);
        });

        await host.StartAsync();

        Assert.Equal(["order.placed", "paid"], binder.Bound.Select(d => d.Name).Order());
    }

    [Fact]
    public async Task Start_PicksTheBinderByProvider()
    {
        var kafka = new RecordingBinder("Kafka");
        // RabbitHandler asks for "rabbit", and the binder named "RABBIT" receives it. Provider
        // matching therefore ignores case.
        var rabbit = new RecordingBinder("RABBIT");
        using var picked = TestHost.Build(services =>
        {
            services.AddExposedTransient<RabbitHandler>();
            services.AddSingleton<IMessageSubscribeBinder>(kafka);
            services.AddSingleton<IMessageSubscribeBinder>(rabbit);
        });
        await picked.StartAsync();
        Assert.Empty(kafka.Bound);
        Assert.Equal(typeof(RabbitHandler), Assert.Single(rabbit.Bound).HandlerType);

        using var unknownProvider = TestHost.Build(services =>
        {
            services.AddExposedTransient<RabbitHandler>();
            services.AddSingleton<IMessageSubscribeBinder>(new RecordingBinder("Kafka"));
        });
        // No binder matches the requested provider, so start fails and the error names 'rabbit'.
        var unknown = await Assert.ThrowsAsync<InvalidOperationException>(() => unknownProvider.StartAsync());
        Assert.Contains("'rabbit'", unknown.Message);

        using var noProvider = TestHost.Build(services =>
        {
            services.AddExposedTransient<OrderPlacedHandler>();
            services.AddSingleton<IMessageSubscribeBinder>(new RecordingBinder("Kafka"));
            services.AddSingleton<IMessageSubscribeBinder>(new RecordingBinder("Rabbit"));
        });
        // The handler names no provider and two binders exist, so start fails rather than picking
        // one.
        await Assert.ThrowsAsync<InvalidOperationException>(() => noProvider.StartAsync());
    }

    [Fact]
    public async Task Start_WithNoBinder_GoesOn()
    {
        // An empty DefaultTopic makes resolving OrderPlaced throw, as PublishingTests shows. Start
        // and stop still succeed when no binder is registered.
        using var host = TestHost.Build(
            services => services.AddExposedTransient<OrderPlacedHandler>(),
            new() { ["Messaging:DefaultTopic"] = "" });

        await host.StartAsync();
        await host.StopAsync();
    }

    [Fact]
    public async Task Options_AreBoundAndCheckedAtStart()
    {
        using var bound = TestHost.Build(settings: new()
        {
            ["Messaging:DefaultTopic"] = "Shop",
            ["Messaging:ProcessingLockTimeouts:OrderPaid"] = "00:02:00",
        });
        var options = bound.Services.GetRequiredService<IOptions<MessagingOptions>>().Value;
        Assert.Equal("Shop", options.DefaultTopic);
        Assert.Equal(TimeSpan.FromMinutes(2), options.ProcessingLockTimeouts["OrderPaid"]);

        // Build succeeds with OutboxBatchSize 0. The options are validated only when the host
        // starts.
        using var invalid = TestHost.Build(settings: new() { ["Messaging:OutboxBatchSize"] = "0" });
        var error = await Assert.ThrowsAsync<ArgumentException>(() => invalid.StartAsync());
        Assert.Equal("OutboxBatchSize must be between 1 and 1000", error.Message);
    }

    [Fact]
    public void ResolveProcessingLockTimeout_TakesFullNameThenShortNameThenDefault()
    {
        var options = new MessagingOptions
        {
            ProcessingLockTimeout = TimeSpan.FromMinutes(9),
            ProcessingLockTimeouts =
            {
                ["A.B.OrderPaid"] = TimeSpan.FromMinutes(1),
                ["OrderPaid"] = TimeSpan.FromMinutes(2),
            },
        };

        // An exact full-name match wins, giving 1 minute.
        Assert.Equal(TimeSpan.FromMinutes(1), options.ResolveProcessingLockTimeout("A.B.OrderPaid"));
        // "C.OrderPaid" has no full-name entry, so its short name OrderPaid matches, giving 2
        // minutes.
        Assert.Equal(TimeSpan.FromMinutes(2), options.ResolveProcessingLockTimeout("C.OrderPaid"));
        // A name with no entry, or null, falls back to ProcessingLockTimeout, giving 9 minutes.
        Assert.Equal(TimeSpan.FromMinutes(9), options.ResolveProcessingLockTimeout("C.Other"));
        Assert.Equal(TimeSpan.FromMinutes(9), options.ResolveProcessingLockTimeout(null));
    }

    /// <summary>
    /// Only its identity matters, to show that a pre-registered inbox is kept. TryBeginAsync
    /// returns false.
    /// </summary>
    private sealed class InboxBackend : IMessageInbox
    {
        public Task<bool> TryBeginAsync(Guid messageId, string consumerGroup, MessageEnvelope envelope, bool forceReclaim = false, CancellationToken cancellationToken = default) => Task.FromResult(false);

        public Task MarkSucceededAsync(Guid messageId, string consumerGroup, CancellationToken cancellationToken = default) => Task.CompletedTask;

        public Task MarkFailedAsync(Guid messageId, string consumerGroup, string? error, CancellationToken cancellationToken = default) => Task.CompletedTask;

        public Task MarkNoHandlerAsync(Guid messageId, string consumerGroup, CancellationToken cancellationToken = default) => Task.CompletedTask;
    }
}
