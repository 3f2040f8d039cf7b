/*
 * Resolves a message instance or type into a ResolvedMessageRoute by merging three sources: the
 * instance's routing key, a [MessageRoute] attribute found on the type or a base class, and the
 * current MessagingOptions defaults. Both public overloads funnel into ResolveCore, which takes
 * each field from the first non-empty source and builds a Rabbit destination from topic and name.
 */
using System.Reflection;
using Microsoft.Extensions.Options;

namespace Fake.Messaging;

/// <summary>
/// 默认路由解析器：按 <see cref="MessageRouteAttribute"/> 与 <see cref="MessagingOptions"/> 解析消息的物理目的地。
/// </summary>
public sealed class DefaultMessageRouteResolver : IMessageRouteResolver
{
    private readonly IOptionsMonitor<MessagingOptions> _options;

    public DefaultMessageRouteResolver(IOptionsMonitor<MessagingOptions> options)
    {
        this._options = options;
    }

    /// <summary>
    /// Producer-side entry and the only one that passes the instance's GetRoutingKey(), so a
    /// dynamic key outranks every other name source.
    /// </summary>
    public ResolvedMessageRoute Resolve(Message message)
    {
        ArgumentNullException.ThrowIfNull(message);
        return this.ResolveCore(message.GetType(), null, message.GetRoutingKey());
    }

    /// <summary>
    /// Type-only entry for callers without an instance, so dynamic routing keys never apply here.
    /// </summary>
    public ResolvedMessageRoute Resolve(Type messageType, string? nameOverride = null)
    {
        ArgumentNullException.ThrowIfNull(messageType);
        if (!typeof(Message).IsAssignableFrom(messageType))
        {
            throw new ArgumentException($"Type {messageType.Name} must inherit Message.", nameof(messageType));
        }

        return this.ResolveCore(messageType, nameOverride, null);
    }

    private ResolvedMessageRoute ResolveCore(Type messageType, string? nameOverride, string? dynamicKey)
    {
        var attribute = messageType.GetCustomAttribute<MessageRouteAttribute>(true);
        // CurrentValue is read on every call, so reloaded configuration affects the next
        // resolution.
        var options = this._options.CurrentValue;
        // Example: OrderCreated with [MessageRoute(Topic="orders")] and no key or override gets
        // name "OrderCreated" and destination "rabbit:orders/OrderCreated".
        var name = FirstNonEmpty(dynamicKey, nameOverride, attribute?.Name) ?? messageType.Name;
        var topic = FirstNonEmpty(attribute?.Topic, options.DefaultTopic)
                    ?? throw new InvalidOperationException(
                        $"Message {messageType.Name} has no Topic; set [MessageRoute(Topic=...)] or Messaging:DefaultTopic.");
        var topicType = FirstNonEmpty(attribute?.TopicType, options.DefaultTopicType) ?? "direct";

        return new ResolvedMessageRoute
        {
            Destination = MessageDestinations.ForRabbit(topic, name),
            Topic = topic,
            Name = name,
            TopicType = topicType,
            Immediate = attribute?.Immediate ?? false,
            PublisherConfirm = attribute?.PublisherConfirm ?? false,
        };
    }

    private static string? FirstNonEmpty(params string?[] values)
    {
        foreach (var value in values)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }
        }

        return null;
    }
}
