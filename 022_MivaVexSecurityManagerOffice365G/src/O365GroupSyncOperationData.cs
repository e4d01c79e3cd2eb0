/*
 * Gathers timing figures and change counts for one group sync run and turns them into one
 * telemetry event. The caller sets the durations and counts as the run proceeds. The graph API
 * total and the database share are computed when read, so they use whatever has been set by the
 * time the event is built.
 */
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Office365GroupsWorker
{
    public class O365GroupSyncOperationData
    {
        /// <summary>
        /// True only when more than one group id was passed in; it is reported as the IsBatch
        /// property.
        /// </summary>
        private readonly bool _isBatch;

        public int TenantId { get; set; }
        public string GroupId { get; set; }

        public int UnifiedGroupsSyncCount { get; set; }

        public DateTime StartTime { get; set; }
        public double DurationInSeconds { get; set; }
        public double GroupFetchDurationInSeconds { get; set; }
        public double GroupMembersFetchDurationInSeconds { get; set; }
        public double TeamsSettingsFetchDurationInSeconds { get; set; }
        public double TeamsChannelFetchDurationInSeconds { get; set; }
        public double DeletedSecurityGroupFetchDurationInSeconds { get; set; }

        /// <summary>
        /// The part of the total not spent in graph calls, e.g. 10 s in all with 7 s of graph
        /// fetches gives 3 s.
        /// </summary>
        public double DbSyncDurationInSeconds => DurationInSeconds - GraphApiDurationInSeconds;

        /// <summary>
        /// Item1 counts added owners and Item2 removed ones, as the telemetry metric names show.
        /// </summary>
        public Tuple<int, int> NumberOfGroupOwnershipsChanges { get; set; }
        public Tuple<int, int> NumberOfGroupMembershipsChanges { get; set; }
        public int NumberOfChangedTeamChannels { get; set; }

        public O365GroupSyncOperationData(int tenantId, List<Guid> groupIds, DateTime start)
        {
            _isBatch = groupIds.Count > 1;
            TenantId = tenantId;
            StartTime = start;
            // For exactly one id this is that Guid as text; otherwise, including an empty list, it
            // is "BATCH_REQUEST_" plus the count, e.g. "BATCH_REQUEST_3" for three ids.
            GroupId = groupIds.Count == 1 ? groupIds.FirstOrDefault().ToString() : "BATCH_REQUEST_" + groupIds.Count.ToString();
            UnifiedGroupsSyncCount = groupIds.Count;
        }

        /// <summary>
        /// Sums all five fetch durations, so any not yet set count as zero.
        /// </summary>
        public double GraphApiDurationInSeconds => GroupFetchDurationInSeconds + GroupMembersFetchDurationInSeconds +
                                                           TeamsSettingsFetchDurationInSeconds + TeamsChannelFetchDurationInSeconds +
                                                           DeletedSecurityGroupFetchDurationInSeconds;

        /// <summary>
        /// Both change tuples must be assigned before this is called, because their items are read
        /// directly; durations and counts go out as metrics, identity fields as properties.
        /// </summary>
        public ApplicationTelemetryEvent ToTelemetryEvent() =>
            ApplicationTelemetryEvent
                .Create("Office365GroupsSynced")
                .WithProperty("TenantId", TenantId.ToString())
                .WithProperty("StartTime", StartTime)
                .WithProperty("IsBatch", _isBatch.ToString())
                .WithProperty("GroupId", GroupId)
                .WithMetric("DurationInSeconds", DurationInSeconds)
                .WithMetric("GraphApiDurationInSeconds", GraphApiDurationInSeconds)
                .WithMetric("GroupFetchDurationInSeconds", GroupFetchDurationInSeconds)
                .WithMetric("GroupMembersFetchDurationInSeconds", GroupMembersFetchDurationInSeconds)
                .WithMetric("TeamsSettingsFetchDurationInSeconds", TeamsSettingsFetchDurationInSeconds)
                .WithMetric("TeamsChannelFetchDurationInSeconds", TeamsChannelFetchDurationInSeconds)
                .WithMetric("DbSyncDurationInSeconds", DbSyncDurationInSeconds)
                .WithMetric("UnifiedGroupsSyncCount", UnifiedGroupsSyncCount)
                .WithMetric("NumberOfAddedOwners", NumberOfGroupOwnershipsChanges.Item1)
                .WithMetric("NumberOfRemovedOwners", NumberOfGroupOwnershipsChanges.Item2)
                .WithMetric("NumberOfAddedMembers", NumberOfGroupMembershipsChanges.Item1)
                .WithMetric("NumberOfRemovedMembers", NumberOfGroupMembershipsChanges.Item2)
                .WithMetric("NumberOfChangedTeamChannels", NumberOfChangedTeamChannels)
                .WithMetric("DeletedSecurityGroupFetchDurationInSeconds", DeletedSecurityGroupFetchDurationInSeconds);
    }
}
