/*
 * Transport that reports whether it serves a destination and publishes envelopes.
 */
namespace Fake.Messaging;

public interface IPhysicalMessageTransport
{
    bool CanPublish(string destination);
    Task PublishAsync(MessageEnvelope envelope, CancellationToken cancellationToken = default);
}
