/*
 * Inbox admin store used when no real store is configured: queries return an empty page, lookups
 * null, counts an empty list and the Try reset false, while the plain reset throws.
 */
namespace Fake.Messaging.Admin;

public sealed class NullMessageInboxAdminStore : IMessageInboxAdminStore
{
    /// <summary>
    /// Shared instance; the class has no fields, so one object serves every caller.
    /// </summary>
    public static NullMessageInboxAdminStore Instance { get; } = new();

    public Task<MessagingPagedResult<InboxMessageAdminDto>> QueryAsync(
        MessageInboxQueryRequest request,
        CancellationToken cancellationToken = default)
        => Task.FromResult(new MessagingPagedResult<InboxMessageAdminDto>([], 0, request.PageIndex, request.PageSize));

    public Task<InboxMessageAdminDto?> FindAsync(
        Guid messageId,
        string? consumerGroup = null,
        CancellationToken cancellationToken = default)
        => Task.FromResult<InboxMessageAdminDto?>(null);

    public Task<IReadOnlyList<InboxStateCount>> GetStateCountsAsync(
        MessageKind? kind = null,
        CancellationToken cancellationToken = default)
        => Task.FromResult<IReadOnlyList<InboxStateCount>>([]);

    public Task ResetForRetryAsync(
        Guid messageId,
        string? consumerGroup = null,
        CancellationToken cancellationToken = default)
        => throw new InvalidOperationException("Messaging Inbox admin store is not configured.");

    public Task<bool> TryResetForRetryAsync(
        Guid messageId,
        string? consumerGroup = null,
        CancellationToken cancellationToken = default)
        => Task.FromResult(false);
}
