namespace Fake.Messaging;

/// <summary>
/// 消息抽象基类（编码/运行时无关）：跨服务异步通信的载荷。
/// 默认自带 Id/CreationTime；消息名、目的地由路由层从属性解析，不在 DTO 自身。
/// </summary>
[Serializable]
public abstract class Message
{
    /// <summary>消息唯一 ID（默认运行时生成，<b>不视为业务字段</b>）。</summary>
    public Guid Id { get; init; } = Guid.NewGuid();

    /// <summary>消息创建时间 UTC（默认运行时生成 <see cref="DateTime.UtcNow"/>，<b>不视为业务字段</b>）。</summary>
    public DateTime CreationTime { get; init; } = DateTime.UtcNow;

    /// <summary>Dynamic routing key; when set it takes precedence over the message name.</summary>
    public virtual string? GetRoutingKey() => null;

    /// <inheritdoc/>
    public override string ToString()
    {
        // CreationTime prints in the current culture's format.
        return $"[Message：{GetType().Name} Id：{this.Id} CreateAt：{this.CreationTime}]";
    }
}
