/*
 * Record of one message handled by one consumer group, holding the outcome State, the processing
 * time, an optional error, and the envelope-like fields Body, Headers, TypeName and Destination.
 */
namespace Fake.Messaging;

/// <summary>
/// 收件箱记录（消费端幂等留档）。同一消息可在每个消费组各有一行。
/// </summary>
public sealed class MessageInboxRecord
{
    public required Guid MessageId { get; init; }

    public required string ConsumerGroup { get; init; }

    public required MessageKind Kind { get; init; }

    public required string Body { get; init; }

    public required MessageInboxState State { get; init; }

    public required DateTime ProcessedTime { get; init; }

    public string? TypeName { get; init; }

    public IReadOnlyDictionary<string, string> Headers { get; init; } = new Dictionary<string, string>(StringComparer.Ordinal);

    public string? ErrorMessage { get; init; }

    public string? Destination { get; init; }
}
