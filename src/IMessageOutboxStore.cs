/*
 * Storage behind the outbox: enqueue inside a caller-supplied transaction, fetch pending records
 * in batches or by transaction id, find one record, claim it for publishing and reset it for
 * retry.
 */
namespace Fake.Messaging;

public interface IMessageOutboxStore : IMessageOutbox
{
    Task EnqueueInTransactionAsync(
        MessageEnvelope envelope,
        object underlyingTransaction,
        CancellationToken cancellationToken = default);

    Task<IReadOnlyList<MessageOutboxRecord>> GetPendingAsync(
        int maxCount,
        CancellationToken cancellationToken = default);

    Task<IReadOnlyList<MessageOutboxRecord>> GetPendingByTransactionAsync(
        string transactionId,
        CancellationToken cancellationToken = default);

    Task<MessageOutboxRecord?> FindAsync(Guid messageId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns whether the claim succeeded; a null lock timeout leaves the lock duration to the
    /// implementation.
    /// </summary>
    Task<bool> TryMarkInProgressAsync(
        Guid messageId,
        TimeSpan? lockTimeout = null,
        CancellationToken cancellationToken = default);

    Task ResetForRetryAsync(Guid messageId, CancellationToken cancellationToken = default);
}
