/*
 * Supplies a dashboard metrics snapshot, typed only as object.
 */
namespace Fake.Messaging.Admin;

public interface IMessagingDashboardMetricsProvider
{
    object GetSnapshot();
}
