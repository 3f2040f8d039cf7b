namespace Fake.Messaging;

/// <summary>
/// 消息路由元数据声明（生产者侧）。
/// 框架只认属性（[MessageRoute] / [MessageRoute("Name")]），不做运行时类型扫描；
/// 全局默认 Topic/TopicType 来自 MessagingOptions，缺失则解析器抛错。
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
public sealed class MessageRouteAttribute : Attribute
{
    /// <summary>
    /// Name stays null, so the resolver falls back to the type name.
    /// </summary>
    public MessageRouteAttribute()
    {
    }

    public MessageRouteAttribute(string name)
    {
        this.Name = name;
    }

    /// <summary>消息名，覆盖 routingKey 与队列后缀；空则默认 type.Name。</summary>
    public string? Name { get; }

    /// <summary>消息所属的 exchange / topic；空则用 MessagingOptions.DefaultTopic。</summary>
    public string? Topic { get; set; }

    /// <summary>exchange 类型 topic / direct / fanout；空则用 MessagingOptions.DefaultTopicType。</summary>
    public string? TopicType { get; set; }

    /// <summary>是否立即发布。</summary>
    public bool Immediate { get; set; }

    /// <summary>是否启用发布者确认。</summary>
    public bool PublisherConfirm { get; set; }
}
