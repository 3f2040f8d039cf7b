/*
 * Entry point for publishing a message object rather than an envelope.
 */
namespace Fake.Messaging;

public interface IMessagePublisher
{
    Task PublishAsync(Message message, CancellationToken cancellationToken = default);
}
