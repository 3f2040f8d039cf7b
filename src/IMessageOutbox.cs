/*
 * Write-side outbox contract: enqueue an envelope, then record its publish result as published, or
 * as failed with an optional error.
 */
namespace Fake.Messaging;

public interface IMessageOutbox
{
    Task EnqueueAsync(MessageEnvelope envelope, CancellationToken cancellationToken = default);

    Task MarkPublishedAsync(Guid messageId, CancellationToken cancellationToken = default);

    Task MarkPublishFailedAsync(
        Guid messageId,
        string? error,
        CancellationToken cancellationToken = default);
}
