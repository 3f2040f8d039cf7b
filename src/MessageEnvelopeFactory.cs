/*
 * Builds a message's envelope in one pass: it resolves the route, serializes the message by its
 * runtime type, Base64-encodes the bytes into Body, and fills the headers from the route and the
 * message.
 */
using System.Text.Json;

namespace Fake.Messaging;

/// <summary>消息体序列化门面入口：将消息 DTO 序列化为 <see cref="MessageEnvelope"/>。</summary>
public static class MessageEnvelopeFactory
{
    /// <summary>
    /// 创建消息信封：经 <see cref="IMessageRouteResolver"/> 解析物理目的地，
    /// 用 <see cref="IMessageBodySerializer"/> 序列化消息对象并以 Base64 写入 Body，同时写入类型标识与消息头。
    /// </summary>
    public static MessageEnvelope Create(Message message, IMessageRouteResolver routeResolver, IMessageBodySerializer serializer)
    {
        ArgumentNullException.ThrowIfNull(message);
        ArgumentNullException.ThrowIfNull(routeResolver);
        ArgumentNullException.ThrowIfNull(serializer);
        var route = routeResolver.Resolve(message);
        var messageType = message.GetType();
        var messageTypeName = messageType.FullName ?? messageType.Name;
        // The envelope gets a fresh MessageId on every call, while the message's own Id travels
        // separately in the EventId header. Two Create calls for one message therefore give two
        // distinct envelope ids.
        var messageId = Guid.NewGuid();
        // Serializing by the runtime type keeps derived-class properties in the body.
        var bodyBytes = serializer.Serialize(message, messageType);
        var headers = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            [MessageHeaders.MessageId] = messageId.ToString(),
            [MessageHeaders.Kind] = "Rabbit",
            [MessageHeaders.EventType] = messageTypeName,
            [MessageHeaders.EventId] = message.Id.ToString(),
            [MessageHeaders.ExchangeType] = route.TopicType,
        };
        // The confirm header is added only when the route asks for it; otherwise it is absent
        // rather than set to "false".
        if (route.PublisherConfirm)
        {
            headers[MessageHeaders.PublisherConfirm] = "true";
        }

        return new MessageEnvelope
        {
            MessageId = messageId,
            Destination = route.Destination,
            Kind = MessageKind.Rabbit,
            Body = Convert.ToBase64String(bodyBytes),
            TypeName = messageTypeName,
            Headers = headers,
        };
    }

    /// <summary>
    /// Resolves routing only, without creating an envelope.
    /// </summary>
    public static ResolvedMessageRoute ResolveRoute(Message message, IMessageRouteResolver routeResolver)
    {
        return routeResolver.Resolve(message);
    }
}
