namespace Fake.Messaging;

/// <summary>
/// 消息订阅声明（消费者侧）。
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
public sealed class MessageSubscribeAttribute : Attribute
{
    /// <summary>初始化</summary>
    public MessageSubscribeAttribute()
    {
    }

    /// <summary>初始化消息名</summary>
    public MessageSubscribeAttribute(string name)
    {
        // Used only when the handler implements exactly one IMessageHandle<T>; with several it is
        // ignored.
        this.Name = name;
    }

    /// <summary>订阅的消息名；空则默认 MessageType.Name。</summary>
    public string? Name { get; }

    /// <summary>消费组名；空则默认 Name。</summary>
    public string? Group { get; set; }

    /// <summary>显式消息总线 provider；存在多个 binder 时用于选择。</summary>
    public string? Provider { get; set; }

    /// <summary>Connection name. Empty means use the default.</summary>
    public string? ConnectionName { get; set; }

    /// <summary>Transport-specific prefetch / inflight count; 0 means use binder default.</summary>
    public ushort PrefetchCount { get; set; }

    /// <summary>是否为外部已声明的队列。</summary>
    public bool ExternalQueue { get; set; }
}
