using System.Collections.Concurrent;

namespace Fake.Messaging;

/// <summary>
/// 消息订阅类型收集存储，挂在 IServiceCollection 的 ObjectAccessor 上。
/// <see cref="FakeMessagingModule"/> 在 PreConfigureServices 阶段通过
/// <c>OnServiceExposing</c> 钩子收集 <c>IMessageHandle&lt;TMessage&gt;</c> 的实现类型；
/// <see cref="MessageSubscribeFinder"/> 在启动时扫描这些类型并解析订阅元数据。
/// </summary>
public sealed class MessageSubscribeTypeStore
{
    /// <summary>
    /// Used as a concurrent set; the byte value is unused.
    /// </summary>
    private readonly ConcurrentDictionary<Type, byte> _types = new();

    /// <summary>登记一个订阅处理器实现类型（重复登记幂等）。</summary>
    public void Add(Type implementationType)
    {
        ArgumentNullException.ThrowIfNull(implementationType);
        if (implementationType.IsAbstract || implementationType.IsInterface)
        {
            return;
        }

        this._types.TryAdd(implementationType, 0);
    }

    /// <summary>返回已收集的订阅处理器类型快照。</summary>
    public IReadOnlyCollection<Type> GetTypes()
    {
        // Returns a copy, so callers may enumerate while Add runs; order is not guaranteed.
        return this._types.Keys.ToArray();
    }
}
