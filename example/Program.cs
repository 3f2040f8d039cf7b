/*
 * Builds a generic host around FakeMessagingModule, runs the host and publishes one OrderPlaced
 * for each command-line argument that is not empty and does not start with '-'. The order of the
 * wiring matters. AddExposedTransient applies only the exposing actions recorded before it runs,
 * so the handler is registered after PreConfigureServices and before ConfigureServices. The
 * in-memory transport is one singleton under two interfaces, so the bindings made at start are the
 * ones publishing reads. Each publish is awaited before the host stops.
 */
using Fake.DependencyInjection;
using Fake.Messaging;
using Fake.Messaging.InMemory;
using Fake.Modularity;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

// Does the host's part: loads FakeMessagingModule, registers one handler and the in-memory
// transport, starts, publishes one OrderPlaced per bare argument, and stops.
var builder = Host.CreateApplicationBuilder(args);
// GetConfiguration finds IConfiguration only among instance registrations and throws when there is
// none, so the configuration is added as an instance before the module configures.
builder.Services.AddSingleton<IConfiguration>(builder.Configuration);

var module = new FakeMessagingModule();
var context = new ServiceConfigurationContext(builder.Services);
module.PreConfigureServices(context);
builder.Services.AddExposedTransient<OrderPlacedHandler>();
builder.Services.AddSingleton<InMemoryMessageTransport>();
// Both interfaces resolve the one InMemoryMessageTransport. Its bindings live in a per-instance
// queue, so two separate instances would leave published messages with no bindings to match.
builder.Services.AddSingleton<IPhysicalMessageTransport>(sp => sp.GetRequiredService<InMemoryMessageTransport>());
builder.Services.AddSingleton<IMessageSubscribeBinder>(sp => sp.GetRequiredService<InMemoryMessageTransport>());
module.ConfigureServices(context);

using var host = builder.Build();
await host.StartAsync();
var publisher = host.Services.GetRequiredService<IMessagePublisher>();
// The Length check guards orderNo[..1], which throws on an empty string.
foreach (var orderNo in args.Where(a => a.Length > 0 && !a.StartsWith('-')))
{
    // For example, "A1001" gives Series "A" and Number 1001. "B-x" and "A" give Number 0, because
    // "-x" and "" do not parse.
    await publisher.PublishAsync(new OrderPlaced
    {
        OrderNo = orderNo,
        Series = orderNo[..1],
        Number = int.TryParse(orderNo[1..], out var number) ? number : 0,
    });
}

await host.StopAsync();

/// <summary>
/// Has no Topic of its own, so Messaging:DefaultTopic applies.
/// </summary>
[MessageRoute("order.placed")]
public sealed class OrderPlaced : Message
{
    public required string OrderNo { get; init; }

    public required string Series { get; init; }

    public int Number { get; init; }
}

public sealed class OrderPlacedHandler : IMessageHandle<OrderPlaced>
{
    private readonly IMessageRouteResolver _routeResolver;

    public OrderPlacedHandler(IMessageRouteResolver routeResolver)
    {
        this._routeResolver = routeResolver;
    }

    public Task HandleAsync(OrderPlaced message, CancellationToken cancellationToken = default)
    {
        // The destination has the form rabbit:{topic}/order.placed, and the topic is
        // Messaging:DefaultTopic when that is set.
        Console.WriteLine(
            $"Handled order {message.OrderNo} (series {message.Series}, number {message.Number}) " +
            $"from {this._routeResolver.Resolve(message).Destination}");
        return Task.CompletedTask;
    }
}
