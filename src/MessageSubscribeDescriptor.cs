/*
 * One subscription produced by MessageSubscribeFinder for a handler type and one of its message
 * types. It combines the resolved route with settings from [MessageSubscribe], and binders consume
 * it.
 */
namespace Fake.Messaging;

/// <summary>消费元数据描述（含解析后的路由）。</summary>
public sealed class MessageSubscribeDescriptor
{
    public required Type HandlerType { get; init; }

    public required Type MessageType { get; init; }

    /// <summary>物理队列名/拓扑命名的消息名片段。</summary>
    public required string Name { get; init; }

    /// <summary>消费组（队列名第二段）。</summary>
    public required string Group { get; init; }

    /// <summary>来自 resolver。</summary>
    public required string Topic { get; init; }

    /// <summary>来自 resolver。</summary>
    public required string TopicType { get; init; }

    public string? Provider { get; init; }

    public string? ConnectionName { get; init; }

    /// <summary>
    /// Zero when the handler has no attribute or leaves this value unset.
    /// </summary>
    public ushort PrefetchCount { get; init; }

    public bool ExternalQueue { get; init; }
}
