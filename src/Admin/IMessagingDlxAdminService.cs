namespace Fake.Messaging.Admin;

/// <summary>
/// Consulta e rebroadcast de mensagens na dead-letter exchange (RabbitMQ Management API). Retorna indisponível se não configurado.
/// </summary>
public interface IMessagingDlxAdminService
{
    /// <summary>Se DLX/RabbitMQ admin está configurado e disponível.</summary>
    bool IsAvailable { get; }

    /// <summary>Lista mensagens na DLX (máximo configurável).</summary>
    Task<IReadOnlyList<MessagingDlxMessageDto>> GetMessagesAsync(int maxCount = 50, CancellationToken cancellationToken = default);

    /// <summary>Publica de novo a mensagem para o exchange original no routing key original.</summary>
    Task RequeueAsync(string messageId, CancellationToken cancellationToken = default);

    /// <summary>Marca para descarte (ex.: publicar no exchange *.discarded ou apenas log; implementação pode ser no-op).</summary>
    Task DiscardAsync(string messageId, CancellationToken cancellationToken = default);
}
