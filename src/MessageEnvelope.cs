/*
 * Transport-neutral unit that a publisher hands to a transport. Body holds the serialized message
 * as Base64 text, and Headers default to an empty ordinal, case-sensitive dictionary when not set.
 */
namespace Fake.Messaging;

/// <summary>
/// 消息封装（协议无关）：Destination 为物理目的地，Body 为 Base64 编码的消息体，Kind 区分消息域。
/// </summary>
public sealed class MessageEnvelope
{
    public required Guid MessageId { get; init; }

    public required string Destination { get; init; }

    public required MessageKind Kind { get; init; }

    public required string Body { get; init; }

    public string? TypeName { get; init; }

    public string? TransactionId { get; init; }

    public IReadOnlyDictionary<string, string> Headers { get; init; } = new Dictionary<string, string>(StringComparer.Ordinal);
}
