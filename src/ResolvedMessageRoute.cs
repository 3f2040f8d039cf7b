namespace Fake.Messaging;

/// <summary>
/// 路由解析结果：producer 决定目的地，信封携带 Destination。
/// </summary>
public sealed class ResolvedMessageRoute
{
    /// <summary>物理目的地串 "rabbit:&lt;topic&gt;/&lt;name&gt;"。</summary>
    public required string Destination { get; init; }

    /// <summary>所属 exchange / topic。</summary>
    public required string Topic { get; init; }

    /// <summary>消息名（routing key / 队列后缀）。</summary>
    public required string Name { get; init; }

    /// <summary>exchange 类型，如 "direct" 或 "fanout"。</summary>
    public required string TopicType { get; init; }

    /// <summary>是否立即发布。</summary>
    public bool Immediate { get; init; }

    /// <summary>是否启用发布者确认。</summary>
    public bool PublisherConfirm { get; init; }
}
