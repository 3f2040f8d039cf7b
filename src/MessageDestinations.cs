/*
 * Builds and parses destination strings of the form "eventbus:<routingKey>" and
 * "rabbit:<exchange>/<routingKey>". Prefix checks are ordinal, so the prefixes are case-sensitive.
 */
namespace Fake.Messaging;

/// <summary>
/// 目的地串编码/解析的<b>唯一入口</b>。
/// </summary>
public static class MessageDestinations
{
    /// <summary>EventBus 域前缀。</summary>
    public const string EventBusPrefix = "eventbus:";

    /// <summary>Rabbit 域前缀。</summary>
    public const string RabbitPrefix = "rabbit:";

    /// <summary>构造 EventBus 域目的地（routingKey）。</summary>
    public static string ForEventBus(string routingKey) => EventBusPrefix + routingKey;

    /// <summary>构造 Rabbit 域目的地（exchange+routingKey）。</summary>
    public static string ForRabbit(string exchange, string routingKey) => RabbitPrefix + exchange + "/" + routingKey;

    /// <summary>判断目的地属于 EventBus 域。</summary>
    public static bool IsEventBus(string destination)
    {
        return destination.StartsWith(EventBusPrefix, StringComparison.Ordinal);
    }

    /// <summary>判断目的地属于 Rabbit 域。</summary>
    public static bool IsRabbit(string destination)
    {
        // The two prefixes differ, so no string matches both, and at most one of IsEventBus and
        // IsRabbit is true.
        return destination.StartsWith(RabbitPrefix, StringComparison.Ordinal);
    }

    /// <summary>从 EventBus 目的地解析出 routingKey。</summary>
    public static string GetEventBusRoutingKey(string destination)
    {
        if (!MessageDestinations.IsEventBus(destination))
        {
            throw new ArgumentException("Not an eventbus destination: " + destination, nameof(destination));
        }

        // Everything after the prefix is the key, so "eventbus:" on its own yields an empty
        // string.
        return destination[MessageDestinations.EventBusPrefix.Length..];
    }

    /// <summary>从 Rabbit 目的地解析出 (exchange, routingKey)；格式非法抛 ArgumentException。</summary>
    public static (string Exchange, string RoutingKey) ParseRabbit(string destination)
    {
        if (!MessageDestinations.IsRabbit(destination))
        {
            throw new ArgumentException("Not a rabbit destination: " + destination, nameof(destination));
        }

        var rest = destination[MessageDestinations.RabbitPrefix.Length..];
        // The split is at the first slash, so "rabbit:orders/a/b" parses to ("orders", "a/b").
        var slash = rest.IndexOf('/');
        // Rejects a missing slash (-1), an empty exchange (slash at 0) and an empty routing key
        // (slash last), as in "rabbit:orders/".
        if (slash <= 0 || slash >= rest.Length - 1)
        {
            throw new ArgumentException("Invalid rabbit destination: " + destination, nameof(destination));
        }

        return (rest[..slash], rest[(slash + 1)..]);
    }
}
