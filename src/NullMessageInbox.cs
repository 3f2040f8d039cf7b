/*
 * No-op inbox used when no storage backend is registered. TryBeginAsync always reports that
 * processing may begin, so every delivery reaches the handler, including redeliveries of the same
 * message. All Mark calls finish at once without recording anything.
 */
namespace Fake.Messaging;

/// <summary>
/// 收件箱空实现（无 IO）：未接入收件箱存储后端时，消费端按"开跑即放行"处理，保持幂等入口可用。
/// 由 <see cref="FakeMessagingModule"/> 的兜底 <c>TryAddTransient&lt;IMessageInbox&gt;</c> 注册
/// （已注册的真实后端实现优先）。
/// </summary>
public sealed class NullMessageInbox : IMessageInbox
{
    /// <summary>
    /// The class holds no state, so a single shared instance serves all callers.
    /// </summary>
    public static NullMessageInbox Instance { get; } = new NullMessageInbox();

    public Task<bool> TryBeginAsync(Guid messageId, string consumerGroup, MessageEnvelope envelope, bool forceReclaim = false, CancellationToken cancellationToken = default)
    {
        return Task.FromResult(true);
    }

    public Task MarkSucceededAsync(Guid messageId, string consumerGroup, CancellationToken cancellationToken = default)
    {
        return Task.CompletedTask;
    }

    public Task MarkFailedAsync(Guid messageId, string consumerGroup, string error, CancellationToken cancellationToken = default)
    {
        return Task.CompletedTask;
    }

    public Task MarkNoHandlerAsync(Guid messageId, string consumerGroup, CancellationToken cancellationToken = default)
    {
        return Task.CompletedTask;
    }
}
