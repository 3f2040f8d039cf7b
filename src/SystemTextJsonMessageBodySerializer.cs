/*
 * Default IMessageBodySerializer, converting messages to and from UTF-8 JSON with
 * System.Text.Json, using one options object per instance.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Fake.Messaging;

/// <summary>
/// System.Text.Json 实现（默认消息体序列化器）。
/// </summary>
public sealed class SystemTextJsonMessageBodySerializer : IMessageBodySerializer
{
    /// <summary>
    /// Shared instance with default options; the module registers it as the fallback serializer.
    /// </summary>
    public static readonly SystemTextJsonMessageBodySerializer Instance = new SystemTextJsonMessageBodySerializer();

    private readonly JsonSerializerOptions _options;

    public SystemTextJsonMessageBodySerializer(JsonSerializerOptions? options = null)
    {
        // Passing null uses the defaults; a supplied options object is used as it is.
        this._options = options ?? CreateDefaultOptions();
    }

    public byte[] Serialize(object value, Type type)
    {
        return JsonSerializer.SerializeToUtf8Bytes(value, type, this._options);
    }

    public object? Deserialize(ReadOnlySpan<byte> utf8Json, Type type)
    {
        return JsonSerializer.Deserialize(utf8Json, type, this._options);
    }

    /// <summary>
    /// 构造推荐默认选项：属性名大小写不敏感、camelCase 命名、写出时忽略 <c>null</c>。
    /// </summary>
    public static JsonSerializerOptions CreateDefaultOptions()
    {
        // Writes names in camelCase, reads them case-insensitively and omits null properties. For
        // example, Id is written as "id", and both "Id" and "id" read back.
        return new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        };
    }
}
