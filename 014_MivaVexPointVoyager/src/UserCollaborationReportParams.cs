/*
 * Report parameters for a set of departments; sets are compared as sets, so their order does not
 * matter.
 */
using System.Collections.Generic;

namespace MivaVex.Point.Voyager
{
    /// <summary>
    /// An empty department set asks for every department.
    /// </summary>
    public class UserCollaborationReportParams : ReportParametersBase
    {
        public HashSet<string> Departments { get; set; }

        protected override bool valuesEqual(ReportParametersBase other)
        {
            var o = (UserCollaborationReportParams)other;
            // A null set equals only another null set; an empty set and null are not equal.
            if (Departments == null || o.Departments == null)
                return Departments == o.Departments;
            return Departments.SetEquals(o.Departments);
        }
    }
}
