/*
 * Extends the inbox with record lookup and reset for retry, both keyed by message id plus a
 * required consumer group.
 */
namespace Fake.Messaging;

public interface IMessageInboxStore : IMessageInbox
{
    Task ResetForRetryAsync(
        Guid messageId,
        string consumerGroup,
        CancellationToken cancellationToken = default);

    Task<MessageInboxRecord?> FindAsync(
        Guid messageId,
        string consumerGroup,
        CancellationToken cancellationToken = default);
}
