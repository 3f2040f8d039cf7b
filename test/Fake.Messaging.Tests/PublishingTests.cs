/*
 * Checks the path of an outgoing message. The resolver picks a name and topic, the publisher
 * builds an envelope with headers and a base64 JSON body and hands it to a transport, and the
 * in-memory transport delivers it to a handler bound at start. Most tests use a RecordingTransport
 * to capture envelopes. Publish_ReachesTheBoundHandler runs the whole route end to end.
 */
using Fake.DependencyInjection;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Fake.Messaging.Tests;

public sealed class PublishingTests
{
    [Fact]
    public void Resolve_FollowsNameAndTopicPrecedence()
    {
        using var host = TestHost.Build(settings: new() { ["Messaging:DefaultTopic"] = "Shop" });
        var resolver = host.Services.GetRequiredService<IMessageRouteResolver>();

        // A non-empty GetRoutingKey wins. An empty one falls back to the MessageRoute name
        // "keyed".
        Assert.Equal("dynamic", resolver.Resolve(new KeyedMessage { Key = "dynamic" }).Name);
        Assert.Equal("keyed", resolver.Resolve(new KeyedMessage { Key = "" }).Name);
        // An explicit name passed with the type overrides the attribute.
        Assert.Equal("override", resolver.Resolve(typeof(KeyedMessage), "override").Name);
        Assert.Equal("keyed", resolver.Resolve(typeof(KeyedMessage)).Name);
        // With no MessageRoute attribute, the class name becomes the route name.
        Assert.Equal("PlainMessage", resolver.Resolve(typeof(PlainMessage)).Name);

        // The topic and exchange type come from the attribute, and the destination is
        // rabbit:{topic}/{name}.
        var paid = resolver.Resolve(new InvoicePaid());
        Assert.Equal(("rabbit:Billing/paid", "Billing", "fanout"), (paid.Destination, paid.Topic, paid.TopicType));
        var placed = resolver.Resolve(new OrderPlaced());
        // OrderPlaced sets no Topic, so DefaultTopic "Shop" applies, and the exchange type
        // defaults to "direct".
        Assert.Equal(("rabbit:Shop/order.placed", "Shop", "direct"), (placed.Destination, placed.Topic, placed.TopicType));

        // A type that is not a Message is rejected.
        Assert.Throws<ArgumentException>(() => resolver.Resolve(typeof(string)));
    }

    [Fact]
    public void Resolve_WithNoTopicAnywhere_Throws()
    {
        // An empty DefaultTopic replaces the built-in Fake.Exchange.Messaging, leaving OrderPlaced
        // with no topic.
        using var host = TestHost.Build(settings: new() { ["Messaging:DefaultTopic"] = "" });
        var resolver = host.Services.GetRequiredService<IMessageRouteResolver>();

        var error = Assert.Throws<InvalidOperationException>(() => resolver.Resolve(new OrderPlaced()));
        Assert.Contains("has no Topic", error.Message);
    }

    [Fact]
    public async Task Publish_ReachesTheBoundHandler()
    {
        var received = new ReceivedMessages();
        using var host = TestHost.Build(services =>
        {
            services.AddSingleton(received);
            services.AddExposedTransient<OrderPlacedHandler>();
            services.AddInMemoryTransport();
        });
        // StartAsync binds the handler's descriptor to the in-memory transport. Publishing before
        // start would match no binding and drop the message.
        await host.StartAsync();

        var sent = new OrderPlaced { OrderNo = "A1001", Note = "gift" };
        await host.Services.GetRequiredService<IMessagePublisher>().PublishAsync(sent);

        // The in-memory transport awaits the handler inside PublishAsync, so the message is
        // already recorded here.
        var got = Assert.IsType<OrderPlaced>(Assert.Single(received.Messages));
        // The Id and Note survive serialization, so the handler gets a copy equal to what was
        // sent.
        Assert.Equal((sent.Id, "A1001", "gift"), (got.Id, got.OrderNo, got.Note));
    }

    [Fact]
    public async Task Publish_GoesToTheFirstTransportThatAccepts()
    {
        using var none = TestHost.Build();
        var error = await Assert.ThrowsAsync<InvalidOperationException>(
            () => none.Services.GetRequiredService<IMessagePublisher>().PublishAsync(new OrderPlaced()));
        // With no transport registered, publishing throws, and the error names the destination
        // that was refused.
        Assert.Contains("'rabbit:Fake.Exchange.Messaging/order.placed'", error.Message);

        var refusing = new RecordingTransport(accepts: false);
        var first = new RecordingTransport(accepts: true);
        var second = new RecordingTransport(accepts: true);
        using var host = TestHost.Build(services =>
        {
            services.AddSingleton<IPhysicalMessageTransport>(refusing);
            services.AddSingleton<IPhysicalMessageTransport>(first);
            services.AddSingleton<IPhysicalMessageTransport>(second);
        });
        await host.Services.GetRequiredService<IMessagePublisher>().PublishAsync(new OrderPlaced());

        // Transports are tried in registration order. The first one whose CanPublish is true takes
        // the message, and later ones are skipped.
        Assert.Equal((0, 1, 0), (refusing.Published.Count, first.Published.Count, second.Published.Count));
    }

    [Fact]
    public async Task Envelope_CarriesHeadersAndBody()
    {
        var transport = new RecordingTransport(accepts: true);
        using var host = TestHost.Build(services => services.AddSingleton<IPhysicalMessageTransport>(transport));
        var publisher = host.Services.GetRequiredService<IMessagePublisher>();
        Message placed = new OrderPlaced { OrderNo = "A1" };
        var paid = new InvoicePaid();
        await publisher.PublishAsync(placed);
        await publisher.PublishAsync(paid);

        var envelope = transport.Published[0];
        // The comparison is exact, so OrderPlaced gets exactly these five headers and no
        // PublisherConfirm header.
        Assert.Equal<IReadOnlyDictionary<string, string>>(
            new Dictionary<string, string>
            {
                [MessageHeaders.MessageId] = envelope.MessageId.ToString(),
                [MessageHeaders.Kind] = "Rabbit",
                [MessageHeaders.EventType] = typeof(OrderPlaced).FullName!,
                [MessageHeaders.EventId] = placed.Id.ToString(),
                [MessageHeaders.ExchangeType] = "direct",
            },
            envelope.Headers);
        // The envelope gets a MessageId of its own. The message's Id travels in the EventId
        // header.
        Assert.NotEqual(placed.Id, envelope.MessageId);
        Assert.Equal(typeof(OrderPlaced).FullName, envelope.TypeName);
        var json = Encoding.UTF8.GetString(Convert.FromBase64String(envelope.Body));
        // The body is camelCase JSON. A null Note is left out of it entirely.
        Assert.Contains("\"orderNo\":\"A1\"", json);
        Assert.DoesNotContain("note", json, StringComparison.OrdinalIgnoreCase);

        // PublisherConfirm = true on InvoicePaid's route adds this header, and TopicType sets
        // ExchangeType.
        Assert.Equal("true", transport.Published[1].Headers[MessageHeaders.PublisherConfirm]);
        Assert.Equal("fanout", transport.Published[1].Headers[MessageHeaders.ExchangeType]);
    }

    [Fact]
    public void Serializer_ReadsAnyCaseAndNull()
    {
        IMessageBodySerializer serializer = SystemTextJsonMessageBodySerializer.Instance;

        // Property names match in either case, and a JSON null body reads as null.
        var camel = (OrderPlaced)serializer.Deserialize("{\"orderNo\":\"A1\"}"u8, typeof(OrderPlaced))!;
        var pascal = (OrderPlaced)serializer.Deserialize("{\"OrderNo\":\"A2\"}"u8, typeof(OrderPlaced))!;
        Assert.Equal(("A1", "A2"), (camel.OrderNo, pascal.OrderNo));
        Assert.Null(serializer.Deserialize<OrderPlaced>("null"u8));
    }
}
