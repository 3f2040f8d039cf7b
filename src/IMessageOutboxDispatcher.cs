namespace Fake.Messaging;

/// <summary>
/// Sends stored outbox messages on to the physical transport.
/// </summary>
public interface IMessageOutboxDispatcher
{
    /// <summary>
    /// Publishes pending outbox messages to the physical transport.
    /// </summary>
    Task DispatchPendingAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Dispatches only the messages stored under the given transaction id.
    /// </summary>
    Task DispatchByTransactionAsync(string transactionId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns whether the single message was dispatched.
    /// </summary>
    Task<bool> DispatchOneAsync(Guid messageId, CancellationToken cancellationToken = default);
}
