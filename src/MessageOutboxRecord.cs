/*
 * Persisted outbox entry for a message awaiting or past delivery. Besides the envelope fields, it
 * carries send state, attempt count, lock expiry and the last error.
 */
namespace Fake.Messaging;

/// <summary>
/// Outbox 记录，可转换为 <see cref="MessageEnvelope"/>。
/// </summary>
public sealed class MessageOutboxRecord
{
    public required Guid MessageId { get; init; }

    public required string Destination { get; init; }

    public required MessageKind Kind { get; init; }

    public required string Body { get; init; }

    public required MessageOutboxState State { get; init; }

    public required int TimesSent { get; init; }

    public required DateTime CreationTime { get; init; }

    public required string TransactionId { get; init; }

    public string? LastError { get; init; }

    public string? TypeName { get; init; }

    public DateTime? LockExpiresAt { get; init; }

    public IReadOnlyDictionary<string, string> Headers { get; init; } = new Dictionary<string, string>(StringComparer.Ordinal);

    /// <summary>
    /// Copies only the envelope fields; State, TimesSent, CreationTime, LastError and LockExpiresAt
    /// are dropped. Headers is assigned by reference, so the envelope shares this record's
    /// dictionary.
    /// </summary>
    public MessageEnvelope ToEnvelope()
    {
        return new MessageEnvelope
        {
            MessageId = this.MessageId,
            Destination = this.Destination,
            Kind = this.Kind,
            Body = this.Body,
            TypeName = this.TypeName,
            TransactionId = this.TransactionId,
            Headers = this.Headers,
        };
    }
}
