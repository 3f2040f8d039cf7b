/*
 * Admin-facing contract over inbox records: paged queries, lookup of one message, per-state counts
 * optionally filtered by kind, and resetting a message so it can be consumed again. A null
 * consumer group leaves lookups and resets unscoped by group.
 */
namespace Fake.Messaging.Admin;

public interface IMessageInboxAdminStore
{
    Task<MessagingPagedResult<InboxMessageAdminDto>> QueryAsync(
        MessageInboxQueryRequest request,
        CancellationToken cancellationToken = default);

    Task<InboxMessageAdminDto?> FindAsync(
        Guid messageId,
        string? consumerGroup = null,
        CancellationToken cancellationToken = default);

    Task<IReadOnlyList<InboxStateCount>> GetStateCountsAsync(
        MessageKind? kind = null,
        CancellationToken cancellationToken = default);

    Task ResetForRetryAsync(
        Guid messageId,
        string? consumerGroup = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Non-throwing reset variant that reports failure as false; the null store returns false here
    /// but throws from ResetForRetryAsync.
    /// </summary>
    Task<bool> TryResetForRetryAsync(
        Guid messageId,
        string? consumerGroup = null,
        CancellationToken cancellationToken = default);
}
