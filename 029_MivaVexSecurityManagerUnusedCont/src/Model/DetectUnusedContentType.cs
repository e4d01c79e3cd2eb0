/*
 * Row shapes for the two table-valued parameters: one row of nullable last-activity times per
 * group, and one non-null last-activity time per channel.
 */
using MivaVex.SecurityManager.Base.DTO;
using System;

namespace MivaVex.SecurityManager.UnusedContentWorker.Model
{
    public class DetectUnusedContentType
    {
        public Guid GroupIdentifier { get; set; }
        public DateTime? ExchangeLastActivity { get; set; }
        public DateTime? YammerLastActivity { get; set; }
        public DateTime? TeamsLastActivity { get; set; }
    }

    public class ChannelActivityType
    {
        /// <summary>
        /// Throws if the source channel has no last-activity value, since .Value is read
        /// unconditionally.
        /// </summary>
        public ChannelActivityType(ChannelLastActivityData channelLastActivityData)
        {
            this.ChannelId = channelLastActivityData.ChannelId;
            this.LastActivity = channelLastActivityData.ChannelLastActivity.Value;
        }

        public int ChannelId { get; set; }
        public DateTime LastActivity { get; set; }
    }
}
