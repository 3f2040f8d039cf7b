// Stand-in for a transport package and its broker: keeps bindings in memory and delivers each
// published message to the handlers bound to its exchange and routing key.
using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;

namespace Fake.Messaging.InMemory;

/// <summary>
/// Binder and transport in one, so that what is bound at host start receives what is published.
/// Register one instance under both <see cref="IMessageSubscribeBinder"/> and
/// <see cref="IPhysicalMessageTransport"/>.
/// </summary>
public sealed class InMemoryMessageTransport : IMessageSubscribeBinder, IPhysicalMessageTransport
{
    private readonly IServiceProvider _serviceProvider;

    private readonly IMessageBodySerializer _serializer;

    private readonly ConcurrentQueue<MessageSubscribeDescriptor> _bindings = new();

    public InMemoryMessageTransport(IServiceProvider serviceProvider, IMessageBodySerializer serializer)
    {
        this._serviceProvider = serviceProvider;
        this._serializer = serializer;
    }

    public string Provider => "InMemory";

    public void Bind(MessageSubscribeDescriptor descriptor)
    {
        ArgumentNullException.ThrowIfNull(descriptor);
        this._bindings.Enqueue(descriptor);
    }

    public bool CanPublish(string destination)
    {
        return MessageDestinations.IsRabbit(destination);
    }

    /// <summary>
    /// A message that no binding matches is dropped, as a broker drops it.
    /// </summary>
    public async Task PublishAsync(MessageEnvelope envelope, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(envelope);
        var (exchange, routingKey) = MessageDestinations.ParseRabbit(envelope.Destination);
        var body = Convert.FromBase64String(envelope.Body);
        foreach (var descriptor in this._bindings)
        {
            if (descriptor.Topic != exchange || descriptor.Name != routingKey)
            {
                continue;
            }

            var message = this._serializer.Deserialize(body, descriptor.MessageType);
            await using var scope = this._serviceProvider.CreateAsyncScope();
            var handler = scope.ServiceProvider.GetRequiredService(descriptor.HandlerType);
            var handle = typeof(IMessageHandle<>).MakeGenericType(descriptor.MessageType).GetMethod("HandleAsync")!;
            await (Task)handle.Invoke(handler, [message, cancellationToken])!;
        }
    }
}
