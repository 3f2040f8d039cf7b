/*
 * Handler contract for one message type; contravariance lets a handler for a base message type
 * serve derived types.
 */
namespace Fake.Messaging;

public interface IMessageHandle<in TMessage>
    where TMessage : Message
{
    Task HandleAsync(TMessage message, CancellationToken cancellationToken = default);
}
