namespace Fake.Messaging.Admin;

/// <summary>
/// Fornece inscrições conhecidas (ex.: attribute-based) para o endpoint de dashboard messaging/subscriptions.
/// </summary>
public interface IMessagingDashboardSubscriptionsProvider
{
    /// <summary>
    /// Retorna inscrições para exibição (snapshot).
    /// </summary>
    IReadOnlyList<MessagingSubscriptionDto> GetSubscriptions();
}
