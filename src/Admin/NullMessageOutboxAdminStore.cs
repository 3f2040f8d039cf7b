/*
 * Outbox admin store used when no real store is configured: queries yield an empty page, lookups
 * null, counts an empty list, and the reset throws.
 */
namespace Fake.Messaging.Admin;

public sealed class NullMessageOutboxAdminStore : IMessageOutboxAdminStore
{
    /// <summary>
    /// Shared instance; the class keeps no state, so one object is enough.
    /// </summary>
    public static NullMessageOutboxAdminStore Instance { get; } = new();

    public Task<MessagingPagedResult<OutboxMessageAdminDto>> QueryAsync(
        MessageOutboxQueryRequest request,
        CancellationToken cancellationToken = default)
        => Task.FromResult(new MessagingPagedResult<OutboxMessageAdminDto>([], 0, request.PageIndex, request.PageSize));

    public Task<OutboxMessageAdminDto?> FindAsync(Guid messageId, CancellationToken cancellationToken = default)
        => Task.FromResult<OutboxMessageAdminDto?>(null);

    public Task<IReadOnlyList<OutboxStateCount>> GetStateCountsAsync(
        MessageKind? kind = null,
        CancellationToken cancellationToken = default)
        => Task.FromResult<IReadOnlyList<OutboxStateCount>>([]);

    public Task ResetForRetryAsync(Guid messageId, CancellationToken cancellationToken = default)
        => throw new InvalidOperationException("Messaging Outbox admin store is not configured.");
}
