/*
 * Checks that the analytics monitor passes neither feature events nor exceptions to Countly in two
 * cases: when tracking is called before Start, and when its feature-usage delegate returns false.
 * This holds even though a Countly session is open.
 */
using CountlySDK;
using CountlySDK.CountlyCommon;
using CountlySDK.Entities;
using MivaVex.SecurityManager.Business.FeatureUsage;
using MivaVex.SecurityManager.Business.FeatureUsage.Helpers;
using Xunit;

namespace Security.Tests.Business
{
    public class AnalyticsMonitorTests
    {
        [Fact]
        public void TrackFeature_SendsNothing_BeforeStartOrWhileFeatureUsageIsSwitchedOff()
        {
            // A Countly session is open (as another process would have it), so only the
            // monitor's own rule keeps the events back.
            Countly.Instance.Init(new CountlyConfig()).GetAwaiter().GetResult();
            Countly.Instance.SessionBegin().GetAwaiter().GetResult();
            // The first delegate always returns false, which is the state the test name calls
            // switched off; the second does nothing.
            var monitor = new AnalyticsMonitor(() => false, () => { });

            monitor.TrackFeature(TrackedFeature.Create("Before start"));
            monitor.Start(forceStart: true);
            monitor.TrackFeature(TrackedFeature.Create("Switched off"));
            monitor.RecordException("Switched off", null);

            Assert.DoesNotContain(CountlyBase.Events, e => e.Key == "Before start" || e.Key == "Switched off");
            Assert.DoesNotContain("Switched off", CountlyBase.Exceptions);
            // Start with forceStart still leaves the monitor initialized, so the missing events
            // come from the switch and not from a failed start.
            Assert.True(AnalyticsMonitor.IsInitialized);
            // Ending the session keeps it from carrying over into other tests that use the same
            // Countly instance.
            Countly.Instance.SessionEnd().GetAwaiter().GetResult();
        }
    }
}
