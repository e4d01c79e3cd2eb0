using System;
using MivaVex.Point.Voyager.Enums;

namespace MivaVex.Point.Voyager
{
    /// <summary>
    /// One object of one site; the sub range comes back as the result's SubRangeResult.
    /// </summary>
    public class SingleObjectActivityReportParams : ReportParametersBase
    {
        public string SiteId { get; set; }
        public string ObjectId { get; set; }
        public ObjectTypeEnum ObjectType { get; set; }
        public DateTime SubRangeStart { get; set; }
        public DateTime SubRangeEnd { get; set; }

        protected override bool valuesEqual(ReportParametersBase other)
        {
            var o = (SingleObjectActivityReportParams)other;
            return SiteId == o.SiteId && ObjectId == o.ObjectId && ObjectType == o.ObjectType
                && SubRangeStart == o.SubRangeStart && SubRangeEnd == o.SubRangeEnd;
        }
    }
}
