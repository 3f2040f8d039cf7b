/*
 * Wires the messaging core into dependency injection in two phases. Before registration, a
 * service-exposing hook finds each concrete type that implements a closed IMessageHandle<T>,
 * exposes those interfaces and records the type in a MessageSubscribeTypeStore. ConfigureServices
 * then registers that same store, the finder, the hosted service, validated options and fallback
 * implementations. The store is shared between the phases through an object accessor on the
 * service collection.
 */
using Fake.DependencyInjection;
using Fake.Messaging.Admin;
using Fake.Modularity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;

namespace Fake.Messaging;

public class FakeMessagingModule : FakeModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.OnServiceExposing(exposingContext =>
        {
            var implementationType = exposingContext.ImplementationType;
            // Abstract types and interfaces cannot serve as handlers, so they are neither exposed
            // nor collected.
            if (implementationType.IsAbstract || implementationType.IsInterface)
            {
                return;
            }

            var collected = false;
            foreach (var iface in implementationType.GetInterfaces())
            {
                if (!iface.IsGenericType || iface.GetGenericTypeDefinition() != typeof(IMessageHandle<>))
                {
                    continue;
                }

                exposingContext.ExposedServices.TryAdd(new ServiceIdentifier(iface));
                collected = true;
            }

            if (collected)
            {
                // Only types with at least one handler interface are recorded. A type implementing
                // IMessageHandle<A> and IMessageHandle<B> is exposed under both interfaces and
                // stored once.
                GetOrCreateTypeStore(context.Services).Add(implementationType);
            }
        });
    }

    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        var store = GetOrCreateTypeStore(context.Services);
        context.Services.TryAddSingleton(store);
        context.Services.TryAddSingleton<MessageSubscribeFinder>();
        context.Services.AddHostedService<MessageSubscribeHostedService>();

        var configuration = context.Services.GetConfiguration();
        // Validate reports problems by throwing, so the lambda returns true only when it passes.
        // ValidateOnStart makes bad configuration fail at host start instead of at first use.
        context.Services.AddOptions<MessagingOptions>()
            .Bind(configuration.GetSection(MessagingOptions.SectionName))
            .Validate(o => { o.Validate(); return true; }, "Invalid MessagingOptions")
            .ValidateOnStart();

        context.Services.TryAddSingleton<IMessageRouteResolver, DefaultMessageRouteResolver>();

        // 默认消息体序列化器（编码无关契约）；先注册的实现优先。
        context.Services.TryAddSingleton<IMessageBodySerializer>(_ =>
            SystemTextJsonMessageBodySerializer.Instance);

        // 兜底注册：未装传输包时消息通路仍能解析
        context.Services.TryAddTransient<IMessagePublisher, DirectMessagePublisher>();
        context.Services.TryAddTransient<IMessageInbox>(_ => NullMessageInbox.Instance);
        context.Services.TryAddTransient<IMessageOutboxAdminStore>(_ => NullMessageOutboxAdminStore.Instance);
        context.Services.TryAddTransient<IMessageInboxAdminStore>(_ => NullMessageInboxAdminStore.Instance);
        context.Services.TryAddSingleton<IMessageOutboxDispatcher>(_ => NullMessageOutboxDispatcher.Instance);
    }

    /// <summary>
    /// Returns the store already attached to the collection, or creates and attaches one on the
    /// first call, so the hook and ConfigureServices work on one instance.
    /// </summary>
    private static MessageSubscribeTypeStore GetOrCreateTypeStore(IServiceCollection services)
    {
        var accessor = services.GetOrAddObjectAccessor<MessageSubscribeTypeStore>();
        if (accessor.Value is not null)
        {
            return accessor.Value;
        }

        var store = new MessageSubscribeTypeStore();
        accessor.Value = store;
        return store;
    }
}
