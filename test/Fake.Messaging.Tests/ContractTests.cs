/*
 * Checks contracts that need no host: destination strings, copying an outbox record into an
 * envelope, the null stores and inbox, and the PublishNow alias on a retry request.
 */
using Fake.Messaging.Admin;

namespace Fake.Messaging.Tests;

public sealed class ContractTests
{
    [Fact]
    public void Destinations_ParseAndReject()
    {
        // Only the first '/' after the exchange splits the string, so a routing key may itself
        // contain '/'.
        Assert.Equal(("ex", "a/b"), MessageDestinations.ParseRabbit("rabbit:ex/a/b"));
        Assert.Equal("key", MessageDestinations.GetEventBusRoutingKey(MessageDestinations.ForEventBus("key")));

        // The first string has an empty exchange, the second an empty routing key, and the third
        // the wrong scheme. Each must throw.
        foreach (var invalid in new[] { "rabbit:/k", "rabbit:ex/", "eventbus:ex/k" })
        {
            Assert.Throws<ArgumentException>(() => MessageDestinations.ParseRabbit(invalid));
        }

        Assert.Throws<ArgumentException>(() => MessageDestinations.GetEventBusRoutingKey("rabbit:ex/k"));
    }

    [Fact]
    public void OutboxRecord_ToEnvelope_CarriesTheSendFields()
    {
        var headers = new Dictionary<string, string> { ["h"] = "v" };
        var record = new MessageOutboxRecord
        {
            MessageId = Guid.NewGuid(),
            Destination = "rabbit:ex/k",
            Kind = MessageKind.Rabbit,
            Body = "e30=",
            State = MessageOutboxState.PublishFailed,
            TimesSent = 3,
            CreationTime = DateTime.UtcNow,
            TransactionId = "tx-1",
            TypeName = "A.B",
            Headers = headers,
        };

        // State, TimesSent and CreationTime are not among the compared fields. They stay on the
        // record only.
        var envelope = record.ToEnvelope();

        Assert.Equal(
            (record.MessageId, "rabbit:ex/k", MessageKind.Rabbit, "e30=", "A.B", "tx-1"),
            (envelope.MessageId, envelope.Destination, envelope.Kind, envelope.Body, envelope.TypeName, envelope.TransactionId));
        // The header dictionary is passed by reference, not copied, so changing it later would
        // change the envelope too.
        Assert.Same(headers, envelope.Headers);
    }

    [Fact]
    public async Task NullStores_HoldNothing()
    {
        // An empty page still echoes the requested PageIndex and PageSize, here 3 and 7.
        var outboxPage = await NullMessageOutboxAdminStore.Instance.QueryAsync(new MessageOutboxQueryRequest { PageIndex = 3, PageSize = 7 });
        Assert.Equal((0, 0, 3, 7), (outboxPage.Items.Count, outboxPage.Total, outboxPage.PageIndex, outboxPage.PageSize));
        var inboxPage = await NullMessageInboxAdminStore.Instance.QueryAsync(new MessageInboxQueryRequest { PageIndex = 2, PageSize = 5 });
        Assert.Equal((0, 0, 2, 5), (inboxPage.Items.Count, inboxPage.Total, inboxPage.PageIndex, inboxPage.PageSize));

        await Assert.ThrowsAsync<InvalidOperationException>(() => NullMessageOutboxAdminStore.Instance.ResetForRetryAsync(Guid.NewGuid()));
        await Assert.ThrowsAsync<InvalidOperationException>(() => NullMessageInboxAdminStore.Instance.ResetForRetryAsync(Guid.NewGuid()));
        // The Try form returns false where ResetForRetryAsync throws.
        Assert.False(await NullMessageInboxAdminStore.Instance.TryResetForRetryAsync(Guid.NewGuid()));

        var envelope = new MessageEnvelope { MessageId = Guid.NewGuid(), Destination = "rabbit:ex/k", Kind = MessageKind.Rabbit, Body = "" };
        // The null inbox returns true, so the message may begin processing.
        Assert.True(await NullMessageInbox.Instance.TryBeginAsync(envelope.MessageId, "group", envelope));
        Assert.False(await NullMessageOutboxDispatcher.Instance.DispatchOneAsync(Guid.NewGuid()));
    }

    [Fact]
    public void RetryRequest_PublishNowNullKeepsDispatchNow()
    {
        var request = new MessageOutboxRetryRequest { PublishNow = null };
        // When PublishNow is null, DispatchNow keeps its default of true. Setting PublishNow to
        // false clears DispatchNow, and PublishNow then reads back false.
        Assert.True(request.DispatchNow);

        request.PublishNow = false;
        Assert.False(request.DispatchNow);
        Assert.False(request.PublishNow);
    }
}
