/*
 * Kind of messaging a record belongs to, used as an optional filter for state counts.
 */
namespace Fake.Messaging;

public enum MessageKind
{
    EventBus = 0,
    Rabbit = 1
}
