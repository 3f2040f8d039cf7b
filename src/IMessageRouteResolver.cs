/*
 * Resolves a route from a message instance, or from a type with an optional name override.
 */
namespace Fake.Messaging;

public interface IMessageRouteResolver
{
    ResolvedMessageRoute Resolve(Message message);
    ResolvedMessageRoute Resolve(Type messageType, string? nameOverride = null);
}
