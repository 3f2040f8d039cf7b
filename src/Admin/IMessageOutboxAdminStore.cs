/*
 * Admin-facing contract over outbox records: paged queries, lookup by message id, per-state counts
 * optionally filtered by kind, and a reset for retry, with no consumer group involved.
 */
namespace Fake.Messaging.Admin;

public interface IMessageOutboxAdminStore
{
    Task<MessagingPagedResult<OutboxMessageAdminDto>> QueryAsync(
        MessageOutboxQueryRequest request,
        CancellationToken cancellationToken = default);

    Task<OutboxMessageAdminDto?> FindAsync(Guid messageId, CancellationToken cancellationToken = default);

    Task<IReadOnlyList<OutboxStateCount>> GetStateCountsAsync(
        MessageKind? kind = null,
        CancellationToken cancellationToken = default);

    Task ResetForRetryAsync(Guid messageId, CancellationToken cancellationToken = default);
}
