namespace Fake.Messaging;

/// <summary>
/// Per-consumer-group record of incoming messages, used so each message is handled once per group.
/// </summary>
public interface IMessageInbox
{
    /// <summary>
    /// Attempts to begin consuming the message for the specified consumer group.
    /// Returns true when processing should continue; false when the message should be ignored.
    /// </summary>
    Task<bool> TryBeginAsync(
        Guid messageId,
        string consumerGroup,
        MessageEnvelope envelope,
        bool forceReclaim = false,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Each Mark call closes a record that TryBeginAsync opened for the same id and group.
    /// </summary>
    Task MarkSucceededAsync(Guid messageId, string consumerGroup, CancellationToken cancellationToken = default);

    Task MarkFailedAsync(Guid messageId, string consumerGroup, string? error, CancellationToken cancellationToken = default);

    /// <summary>
    /// Recorded separately from failure, for a message that has no handler.
    /// </summary>
    Task MarkNoHandlerAsync(Guid messageId, string consumerGroup, CancellationToken cancellationToken = default);
}
