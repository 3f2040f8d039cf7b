using System.Text.Json;

namespace Fake.Messaging;

/// <summary>
/// 消息体序列化契约：把 <see cref="Message"/> 派生 DTO 与 byte[] 之间双向转换。
/// 默认实现为 <see cref="SystemTextJsonMessageBodySerializer"/>（System.Text.Json）。
/// </summary>
public interface IMessageBodySerializer
{
    /// <summary>将对象按指定类型序列化为 UTF-8 字节。</summary>
    byte[] Serialize(object value, Type type);

    /// <summary>将 UTF-8 字节按指定类型反序列化为对象。</summary>
    object? Deserialize(ReadOnlySpan<byte> utf8Json, Type type);

    /// <summary>泛型便捷序列化。</summary>
    byte[] Serialize<T>(T value)
    {
        return this.Serialize(value!, typeof(T));
    }

    /// <summary>泛型便捷反序列化。</summary>
    T? Deserialize<T>(ReadOnlySpan<byte> utf8Json)
    {
        // Null bytes deserialize to null for reference T; a value-type cast of null throws.
        return (T?)this.Deserialize(utf8Json, typeof(T));
    }
}
