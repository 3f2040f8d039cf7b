/*
 * Settings bound from the "Messaging" configuration section: default route topic and exchange
 * type, outbox scanning and locking, processing lock timeouts, and inbox retention. Validate
 * enforces minimum bounds and is run by the module at startup. ResolveProcessingLockTimeout picks
 * a lock timeout for each message type.
 */
namespace Fake.Messaging;

/// <summary>消息总线配置。</summary>
public class MessagingOptions
{
    public const string SectionName = "Messaging";

    public string DefaultTopic { get; set; } = "Fake.Exchange.Messaging";

    public string DefaultTopicType { get; set; } = "direct";

    public TimeSpan OutboxScanInterval { get; set; } = TimeSpan.FromSeconds(10);

    public int OutboxBatchSize { get; set; } = 100;

    public int OutboxMaxDegreeOfParallelism { get; set; } = 8;

    public TimeSpan OutboxStartupDelay { get; set; } = TimeSpan.FromSeconds(5);

    public TimeSpan OutboxLockTimeout { get; set; } = TimeSpan.FromMinutes(5);

    public bool EnableZombieLockRecovery { get; set; } = true;

    public TimeSpan ProcessingLockTimeout { get; set; } = TimeSpan.FromMinutes(5);

    /// <summary>
    /// Per-message-type overrides of ProcessingLockTimeout, keyed by full or short type name. Keys
    /// compare ordinally, so case matters.
    /// </summary>
    public Dictionary<string, TimeSpan> ProcessingLockTimeouts { get; set; } = new(StringComparer.Ordinal);

    public int InboxRetentionDays { get; set; } = 7;

    public TimeSpan InboxCleanupInterval { get; set; } = TimeSpan.FromDays(1);

    public TimeSpan InboxCleanupStartupDelay { get; set; } = TimeSpan.FromMinutes(1);

    /// <summary>
    /// Tries the exact name, then the part after the last dot, then the global value. For example,
    /// "Shop.Orders.OrderCreated" first matches the key "Shop.Orders.OrderCreated", else
    /// "OrderCreated". Null or blank names go straight to the global value.
    /// </summary>
    public TimeSpan ResolveProcessingLockTimeout(string? typeName)
    {
        if (!string.IsNullOrWhiteSpace(typeName))
        {
            if (ProcessingLockTimeouts.TryGetValue(typeName, out var exact))
            {
                return exact;
            }

            var shortName = typeName.Contains('.') ? typeName[(typeName.LastIndexOf('.') + 1)..] : typeName;
            if (ProcessingLockTimeouts.TryGetValue(shortName, out var byShortName))
            {
                return byShortName;
            }
        }

        return ProcessingLockTimeout;
    }

    /// <summary>
    /// Checks only lower bounds, except OutboxBatchSize, which must fall between 1 and 1000. The
    /// first failing rule throws ArgumentException, so later failures go unreported.
    /// </summary>
    public void Validate()
    {
        if (OutboxScanInterval < TimeSpan.FromSeconds(1))
        {
            throw new ArgumentException("OutboxScanInterval must be at least 1 second");
        }

        // Example: 0 and 1001 both fail, while 1 and 1000 pass.
        if (OutboxBatchSize is < 1 or > 1000)
        {
            throw new ArgumentException("OutboxBatchSize must be between 1 and 1000");
        }

        if (OutboxMaxDegreeOfParallelism < 1)
        {
            throw new ArgumentException("OutboxMaxDegreeOfParallelism must be at least 1");
        }

        if (OutboxLockTimeout < TimeSpan.FromMinutes(1))
        {
            throw new ArgumentException("OutboxLockTimeout must be at least 1 minute");
        }

        if (ProcessingLockTimeout < TimeSpan.FromSeconds(30))
        {
            throw new ArgumentException("ProcessingLockTimeout must be at least 30 seconds");
        }

        if (InboxRetentionDays < 1)
        {
            throw new ArgumentException("InboxRetentionDays must be at least 1");
        }

        if (InboxCleanupInterval < TimeSpan.FromMinutes(1))
        {
            throw new ArgumentException("InboxCleanupInterval must be at least 1 minute");
        }
    }
}
