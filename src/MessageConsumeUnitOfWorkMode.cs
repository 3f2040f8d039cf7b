/*
 * How message consumption is wrapped in a unit of work; zero means unspecified.
 */
namespace Fake.Messaging;

public enum MessageConsumeUnitOfWorkMode
{
    Unspecified = 0,
    None = 1,
    NonTransactional = 2,
    Transactional = 3
}
