/*
 * Binds subscription descriptors for the transport named by Provider.
 */
namespace Fake.Messaging;

public interface IMessageSubscribeBinder
{
    string Provider { get; }

    void Bind(MessageSubscribeDescriptor descriptor);
}
