/*
 * Inbox consumption states; values start at 10, so default(MessageInboxState) matches none of
 * them.
 */
namespace Fake.Messaging;

public enum MessageInboxState
{
    Consuming = 10,
    ConsumeSucceeded = 11,
    ConsumeFailed = 12,
    NoHandler = 13
}
