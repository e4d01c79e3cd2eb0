/*
 * Supplies telemetry keys that are picked on every read: each getter calls
 * Network.IsDomainInternal() and returns one of two constant strings, so the result follows that
 * check at call time.
 */
using MivaVex.SecurityManager.Business.Utilities;

namespace MivaVex.SecurityManager.Business.FeatureUsage
{
    public static class ApplicationInsightsConfiguration
    {
        public static string InstrumentationKey
        {
            get
            {
                return Network.IsDomainInternal() ? "INTERNAL_INSTRUMENTATION_KEY" : "PUBLIC_INSTRUMENTATION_KEY";
            }
        }
        public static string AuthenticatedChannelKey
        {
            get
            {
                return Network.IsDomainInternal() ? "INTERNAL_AUTHENTICATED_CHANNEL_KEY" : "PUBLIC_AUTHENTICATED_CHANNEL_KEY";
            }
        }

        /// <summary>
        /// Plain settable static value with no backing logic, shared by every caller in the
        /// process.
        /// </summary>
        public static string RoleInstance { get; set; }
    }
}
