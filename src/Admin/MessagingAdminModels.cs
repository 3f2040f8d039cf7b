/*
 * Immutable positional records hold admin views of outbox and inbox messages: a paged list, one
 * row per message on each side, and a count per state. Being records, instances compare by value
 * across all their properties.
 */
namespace Fake.Messaging.Admin;

public sealed record MessagingPagedResult<T>(
    IReadOnlyList<T> Items,
    int Total,
    int PageIndex,
    int PageSize);

/// <summary>
/// Body is required, while TransactionId, LockExpiresAt and LastError may be null.
/// </summary>
public sealed record OutboxMessageAdminDto(
    Guid MessageId,
    string Destination,
    MessageKind Kind,
    string TypeName,
    string TypeShortName,
    MessageOutboxState State,
    int TimesSent,
    DateTime CreationTime,
    string? TransactionId,
    string Body,
    DateTime? LockExpiresAt,
    string? LastError);

public sealed record InboxMessageAdminDto(
    Guid MessageId,
    string ConsumerGroup,
    MessageKind Kind,
    string Destination,
    string TypeName,
    string TypeShortName,
    MessageInboxState State,
    DateTime ProcessedTime,
    string? ErrorMessage,
    string Body);

public sealed record OutboxStateCount(MessageOutboxState State, long Count);

public sealed record InboxStateCount(MessageInboxState State, long Count);
