namespace Fake.Messaging.Admin;

/// <summary>
/// Serviço admin para reprocessar uma mensagem do Inbox a partir do deserializer local.
/// </summary>
public interface IMessagingInboxLocalReprocessor
{
    /// <summary>
    /// Reprocesses one stored Inbox message by identifier; the outcome is returned as a result.
    /// </summary>
    Task<MessageInboxReprocessResult> ReprocessAsync(Guid messageId, CancellationToken cancellationToken = default);
}
