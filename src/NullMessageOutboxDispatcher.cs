/*
 * No-op outbox dispatcher registered when no outbox backend exists; every call completes
 * immediately and sends nothing.
 */
namespace Fake.Messaging;

/// <summary>
/// Outbox 调度器空实现（无 IO）：未接入 Outbox 后端时，调度链路短路为空操作。
/// 由 <see cref="FakeMessagingModule"/> 的兜底 <c>TryAddSingleton&lt;IMessageOutboxDispatcher&gt;</c>
/// 注册（已注册的真实后端实现优先）。
/// </summary>
public sealed class NullMessageOutboxDispatcher : IMessageOutboxDispatcher
{
    /// <summary>
    /// Stateless, so one shared instance serves all callers.
    /// </summary>
    public static NullMessageOutboxDispatcher Instance { get; } = new NullMessageOutboxDispatcher();

    public Task DispatchPendingAsync(CancellationToken cancellationToken = default)
    {
        return Task.CompletedTask;
    }

    public Task DispatchByTransactionAsync(string transactionId, CancellationToken cancellationToken = default)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Returns false for any id, reporting that no message was dispatched.
    /// </summary>
    public Task<bool> DispatchOneAsync(Guid messageId, CancellationToken cancellationToken = default)
    {
        return Task.FromResult(false);
    }
}
