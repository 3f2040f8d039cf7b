/*
 * Expands each collected handler type into subscription descriptors, one for each closed
 * IMessageHandle<T> it implements. Each message type's route comes from IMessageRouteResolver.
 * Settings from the handler's [MessageSubscribe] attribute, looked up with inheritance, are copied
 * onto every descriptor.
 */
using System.Reflection;

namespace Fake.Messaging;

/// <summary>消费元数据发现器：扫描 type store，解析出 MessageSubscribeDescriptor。</summary>
public sealed class MessageSubscribeFinder
{
    private readonly MessageSubscribeTypeStore _typeStore;

    private readonly IMessageRouteResolver _routeResolver;

    public MessageSubscribeFinder(MessageSubscribeTypeStore typeStore, IMessageRouteResolver routeResolver)
    {
        this._typeStore = typeStore;
        this._routeResolver = routeResolver;
    }

    /// <summary>扫描所有已收集类型并返回订阅元数据列表。</summary>
    public IReadOnlyList<MessageSubscribeDescriptor> FindAll()
    {
        var result = new List<MessageSubscribeDescriptor>();
        foreach (var type in this._typeStore.GetTypes())
        {
            result.AddRange(this.FindType(type));
        }

        return result;
    }

    private IEnumerable<MessageSubscribeDescriptor> FindType(Type handlerType)
    {
        var handlerInterfaces = handlerType.GetInterfaces()
            .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IMessageHandle<>))
            .ToArray();
        if (handlerInterfaces.Length == 0)
        {
            // A stored type without handler interfaces yields nothing rather than failing.
            return [];
        }

        var attribute = handlerType.GetCustomAttribute<MessageSubscribeAttribute>(true);
        var nameOverride = attribute?.Name;
        // The attribute's Name applies only when the handler handles a single message type,
        // because one name cannot fit several routes. For a handler of IMessageHandle<A> and
        // IMessageHandle<B>, the names come from A and B themselves.
        var isSingle = handlerInterfaces.Length == 1;

        var list = new List<MessageSubscribeDescriptor>(handlerInterfaces.Length);
        foreach (var handlerInterface in handlerInterfaces)
        {
            var messageType = handlerInterface.GetGenericArguments()[0];
            var route = this._routeResolver.Resolve(messageType, isSingle ? nameOverride : null);
            // Group falls back to the route name, so an OrderCreated handler with no Group
            // consumes as group "OrderCreated". An explicit Group is shared by all of that
            // handler's descriptors.
            var group = string.IsNullOrEmpty(attribute?.Group) ? route.Name : attribute.Group;
            list.Add(new MessageSubscribeDescriptor
            {
                HandlerType = handlerType,
                MessageType = messageType,
                Name = route.Name,
                Group = group,
                Topic = route.Topic,
                TopicType = route.TopicType,
                Provider = attribute?.Provider,
                ConnectionName = attribute?.ConnectionName,
                PrefetchCount = attribute?.PrefetchCount ?? 0,
                ExternalQueue = attribute?.ExternalQueue ?? false,
            });
        }

        return list;
    }
}
