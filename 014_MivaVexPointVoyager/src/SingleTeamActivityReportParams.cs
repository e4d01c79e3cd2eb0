using System;

namespace MivaVex.Point.Voyager
{
    /// <summary>
    /// One team; the sub range and the limits are optional and come back as the result's
    /// SubRangeResult and its most active channels and users.
    /// </summary>
    public class SingleTeamActivityReportParams : ReportParametersBase
    {
        public string TeamId { get; set; }
        public DateTime? SubRangeStart { get; set; }
        public DateTime? SubRangeEnd { get; set; }
        public int? MostActiveChannelsLimit { get; set; }
        public int? MostActiveUsersLimit { get; set; }

        protected override bool valuesEqual(ReportParametersBase other)
        {
            var o = (SingleTeamActivityReportParams)other;
            return TeamId == o.TeamId && SubRangeStart == o.SubRangeStart && SubRangeEnd == o.SubRangeEnd
                && MostActiveChannelsLimit == o.MostActiveChannelsLimit && MostActiveUsersLimit == o.MostActiveUsersLimit;
        }
    }
}
