/*
 * One department's workload usage entries, returned as items of the department activity report.
 */
using System.Collections.Generic;

namespace MivaVex.Point.Voyager
{
    public class DepartmentActivityReport
    {
        public string Department { get; set; }
        public List<WorkloadUsage> Usages { get; set; }
    }
}
