namespace Fake.Messaging.Admin;

/// <summary>
/// 出站消息（Outbox）查询参数。多个字段是「与」关系（AND）。
/// </summary>
public sealed class MessageOutboxQueryRequest
{
    /// <summary>消息状态：枚举值匹配。</summary>
    public MessageOutboxState? State { get; set; }

    /// <summary>消息类型：枚举值匹配（Event / Command）。</summary>
    public MessageKind? Kind { get; set; }

    /// <summary>目标地址：按目的 Topic/队列名筛选。</summary>
    public string? Destination { get; set; }

    /// <summary>类型标识：按消息类型 FullName / ShortName 筛选。</summary>
    public string? TypeName { get; set; }

    /// <summary>关键字。</summary>
    public string? Keyword { get; set; }

    /// <summary>正文。</summary>
    public string? Content { get; set; }

    /// <summary>消息 ID。</summary>
    public Guid? MessageId { get; set; }

    /// <summary>事务 ID。</summary>
    public string? TransactionId { get; set; }

    /// <summary>创建时间起。</summary>
    public DateTime? From { get; set; }

    /// <summary>创建时间止。</summary>
    public DateTime? To { get; set; }

    /// <summary>最少已发送次数。</summary>
    public int? MinTimesSent { get; set; }

    /// <summary>最多已发送次数。</summary>
    public int? MaxTimesSent { get; set; }

    /// <summary>页码：默认 1。</summary>
    public int PageIndex { get; set; } = 1;

    /// <summary>每页条数：默认 20。</summary>
    public int PageSize { get; set; } = 20;
}

/// <summary>
/// 入站消息（Inbox）查询参数。多个字段是「与」关系（AND）。
/// </summary>
public sealed class MessageInboxQueryRequest
{
    /// <summary>消息状态：枚举值匹配。</summary>
    public MessageInboxState? State { get; set; }

    /// <summary>消息类型：枚举值匹配（Event / Command）。</summary>
    public MessageKind? Kind { get; set; }

    /// <summary>消费者组。</summary>
    public string? ConsumerGroup { get; set; }

    /// <summary>目标地址。</summary>
    public string? Destination { get; set; }

    /// <summary>类型标识：按 TypeName / TypeShortName 筛选。</summary>
    public string? TypeName { get; set; }

    /// <summary>关键字。</summary>
    public string? Keyword { get; set; }

    /// <summary>正文。</summary>
    public string? Content { get; set; }

    /// <summary>消息 ID。</summary>
    public Guid? MessageId { get; set; }

    /// <summary>错误信息：按 <c>ErrorMessage</c> 筛选。</summary>
    public string? Error { get; set; }

    /// <summary>处理时间起。</summary>
    public DateTime? From { get; set; }

    /// <summary>处理时间止。</summary>
    public DateTime? To { get; set; }

    /// <summary>页码：默认 1。</summary>
    public int PageIndex { get; set; } = 1;

    /// <summary>每页条数：默认 20。</summary>
    public int PageSize { get; set; } = 20;
}
