/*
 * Header key names carrying message metadata on the transport, all sharing one prefix.
 */
namespace Fake.Messaging;

public static class MessageHeaders
{
    public const string MessageId = "fake-message-id";
    public const string EventId = "fake-event-id";
    public const string EventType = "fake-event-type";
    public const string Kind = "fake-message-kind";
    public const string ExchangeType = "fake-exchange-type";
    public const string PublisherConfirm = "fake-publisher-confirm";
}
