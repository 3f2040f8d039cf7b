/*
 * Outbox publish lifecycle; zero is NotPublished, so default(MessageOutboxState) is NotPublished.
 */
namespace Fake.Messaging;

public enum MessageOutboxState
{
    NotPublished = 0,
    InProgress = 1,
    Published = 2,
    PublishFailed = 3
}
