/*
 * Publishes a message immediately, with no outbox. MessageEnvelopeFactory builds the envelope from
 * the resolved route and the serialized body, then the first registered IPhysicalMessageTransport
 * whose CanPublish accepts the destination sends it.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Fake.Messaging;

/// <summary>
/// 直接发布：将消息封装为信封后，交给能处理其目的地的 <see cref="IPhysicalMessageTransport"/> 发送。
/// </summary>
public sealed class DirectMessagePublisher : IMessagePublisher
{
    private readonly IServiceProvider _serviceProvider;

    private readonly IMessageBodySerializer _serializer;

    private readonly IMessageRouteResolver _routeResolver;

    public DirectMessagePublisher(
        IServiceProvider serviceProvider,
        IMessageBodySerializer serializer,
        IMessageRouteResolver routeResolver)
    {
        this._serviceProvider = serviceProvider;
        this._serializer = serializer;
        this._routeResolver = routeResolver;
    }

    public Task PublishAsync(Message message, CancellationToken cancellationToken = default)
    {
        // PublishAsync is not async, so route resolution and serialization errors are thrown
        // directly from this call rather than through the returned task.
        var envelope = MessageEnvelopeFactory.Create(message, this._routeResolver, this._serializer);
        return this.PublishPhysicalAsync(envelope, cancellationToken);
    }

    private async Task PublishPhysicalAsync(MessageEnvelope envelope, CancellationToken cancellationToken)
    {
        // Transports are fetched from the provider on each publish and tried in registration
        // order. The first match wins, and a destination that no transport accepts throws before
        // anything is sent.
        var transport = this._serviceProvider.GetServices<IPhysicalMessageTransport>()
                            .FirstOrDefault(t => t.CanPublish(envelope.Destination))
                        ?? throw new InvalidOperationException(
                            $"No IPhysicalMessageTransport for destination '{envelope.Destination}'.");

        await transport.PublishAsync(envelope, cancellationToken);
    }
}
