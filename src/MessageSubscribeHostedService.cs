/*
 * At host start, turns each discovered subscription into a live binding: each descriptor from
 * MessageSubscribeFinder is handed to one IMessageSubscribeBinder chosen by ResolveBinder. Binding
 * runs synchronously inside StartAsync, so any exception from route resolution, binder choice or
 * Bind aborts startup. StopAsync does nothing.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Fake.Messaging;

/// <summary>
/// 应用启动时启动消费绑定并选择 binder：单选择为单，多选择需 <see cref="MessageSubscribeAttribute"/>.Provider。
/// </summary>
public sealed class MessageSubscribeHostedService : IHostedService
{
    private readonly MessageSubscribeFinder _finder;

    private readonly IEnumerable<IMessageSubscribeBinder> _binders;

    private readonly ILogger<MessageSubscribeHostedService> _logger;

    public MessageSubscribeHostedService(
        MessageSubscribeFinder finder,
        IEnumerable<IMessageSubscribeBinder> binders,
        ILogger<MessageSubscribeHostedService> logger)
    {
        this._finder = finder;
        this._binders = binders;
        this._logger = logger;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Materialized once so the list can be counted and indexed.
        var binders = this._binders.ToList();
        // With no binder registered, handlers are not even scanned, so route errors stay hidden
        // until a binder is added.
        if (binders.Count == 0)
        {
            return Task.CompletedTask;
        }

        var descriptors = this._finder.FindAll();
        foreach (var descriptor in descriptors)
        {
            var binder = ResolveBinder(binders, descriptor);
            binder.Bind(descriptor);
            this._logger.LogDebug(
                "Subscribed {Handler}<{Message}> name={Name} topic={Topic}",
                descriptor.HandlerType.Name,
                descriptor.MessageType.Name,
                descriptor.Name,
                descriptor.Topic);
        }

        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// An explicit Provider must match a binder's Provider, ignoring case, and it decides even when
    /// only one binder exists. Without a Provider, a sole binder is used, and two or more binders
    /// throw.
    /// </summary>
    private static IMessageSubscribeBinder ResolveBinder(
        IReadOnlyList<IMessageSubscribeBinder> binders,
        MessageSubscribeDescriptor descriptor)
    {
        if (!string.IsNullOrWhiteSpace(descriptor.Provider))
        {
            return binders.FirstOrDefault(b =>
                       string.Equals(b.Provider, descriptor.Provider, StringComparison.OrdinalIgnoreCase))
                   ?? throw new InvalidOperationException(
                       $"No IMessageSubscribeBinder for Provider '{descriptor.Provider}'.");
        }

        if (binders.Count == 1)
        {
            return binders[0];
        }

        throw new InvalidOperationException(
            $"Multiple binders; set MessageSubscribe.Provider on {descriptor.HandlerType.Name}.");
    }
}
