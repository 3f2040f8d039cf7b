#nullable enable

namespace Fake.Messaging.Admin;

/// <summary>
/// 管理端对出站消息执行重试时的行为选项。
/// </summary>
public sealed class MessageOutboxRetryRequest
{
    /// <summary>
    /// 是否在重排队后<b>立即</b>执行一次 Outbox 分发。
    /// </summary>
    /// <value>
    /// <c>true</c>（默认）= 立即分发；<c>false</c> = 不立即分发。
    /// </value>
    public bool DispatchNow
    {
        get;
        set;
    } = true;

    /// <summary>
    /// <see cref="DispatchNow"/> 的可空别名：读取时返回 <see cref="DispatchNow"/>；赋非 null 值时覆盖 <see cref="DispatchNow"/>，赋 null 时保持不变。
    /// </summary>
    public bool? PublishNow
    {
        // Reading never yields null, because the value always comes from DispatchNow.
        get => DispatchNow;
        // Null keeps the current DispatchNow, so a request that omits this alias leaves the
        // default true in place.
        set => DispatchNow = value ?? DispatchNow;
    }

    /// <summary>
    /// 是否清空该条出站消息关联的<b>入站（Inbox）</b>记录。
    /// </summary>
    /// <value>
    /// <c>true</c>（默认）= 清空；<c>false</c> = 保留 Inbox 记录。
    /// </value>
    public bool ClearInbox
    {
        // Defaults to true, so a retry clears the related Inbox records unless the caller sets
        // false.
        get;
        set;
    } = true;
}
