/*
 * Request and result shapes for admin retry, single-message dispatch and reprocess operations.
 */
namespace Fake.Messaging.Admin;

public sealed class MessageInboxRetryRequest
{
    /// <summary>
    /// Defaults to true, so an omitted flag requests immediate reprocessing.
    /// </summary>
    public bool ReprocessNow { get; set; } = true;
}

public sealed record MessageDispatchOneResult(
    bool Dispatched,
    string? Error = null,
    MessageOutboxState? State = null);

public sealed record MessageInboxReprocessResult(
    bool Processed,
    string? Error = null,
    MessageInboxState? State = null);
