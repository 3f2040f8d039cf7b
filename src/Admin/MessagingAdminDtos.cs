/*
 * Records describing dead-lettered messages and registered subscriptions for admin views.
 */
namespace Fake.Messaging.Admin;

/// <summary>
/// Every field is nullable, so an entry can still be built when any header, body or death detail is
/// absent.
/// </summary>
public sealed record MessagingDlxMessageDto(
    string? MessageId,
    string? RoutingKey,
    string? Exchange,
    string? RelatedMessageId,
    string? TypeName,
    string? Body,
    IReadOnlyDictionary<string, string>? Headers,
    DateTime? DeathTime,
    string? DeathReason);

public sealed record MessagingSubscriptionDto(
    string TypeName,
    string? TypeShortName,
    string? RoutingKey,
    IReadOnlyList<string> Handlers);
