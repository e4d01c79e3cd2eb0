/*
 * Parameters for the most popular content report, posted as-is, so a null ParentObjectType is sent
 * as JSON null.
 */
using System.Collections.Generic;
using MivaVex.Point.Voyager.Enums;

namespace MivaVex.Point.Voyager
{
    public class MostPopularContentReportParams : ReportParametersBase
    {
        public List<string> SitesId { get; set; }
        public string ParentObjectId { get; set; }
        public ObjectTypeEnum? ParentObjectType { get; set; }
        public ObjectTypeEnum ContentType { get; set; }
    }
}
