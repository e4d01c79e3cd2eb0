/*
 * Adoption dashboard request parameters, serialized to camel-case JSON and posted by the client's
 * shared report method.
 */
using System.Collections.Generic;

namespace MivaVex.Point.Voyager
{
    public class AdoptionDashboardReportParams : ReportParametersBase
    {
        public Dictionary<string, string> UsersWithLicense { get; set; }
        public bool SecurityTrimmingEnabled { get; set; }
    }
}
