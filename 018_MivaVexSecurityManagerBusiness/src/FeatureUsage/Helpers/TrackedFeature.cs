using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.FeatureUsage.Helpers
{
    /// <summary>
    /// One feature usage event: its name, an optional value (sent as a metric) and its
    /// segmentation (sent as properties).
    /// </summary>
    public class TrackedFeature
    {
        private TrackedFeature(string eventName)
        {
            EventName = eventName;
        }

        public string EventName { get; }

        public double? Value { get; private set; }

        public Dictionary<string, string> SegmentationInfo { get; } = new Dictionary<string, string>();

        public static TrackedFeature Create(string eventName)
        {
            return new TrackedFeature(eventName);
        }

        public TrackedFeature SetValue(double value)
        {
            Value = value;
            return this;
        }

        public TrackedFeature AddSegmentation(string key, string value)
        {
            SegmentationInfo[key] = value;
            return this;
        }
    }
}
