/*
 * Pairs one user's profile data with usage figures per workload, as items of the user activity
 * report; the department report also lists WorkloadUsage entries, per department.
 */
using System.Collections.Generic;

namespace MivaVex.Point.Voyager
{
    public class UserActivityOverview
    {
        public UserData UserInfo { get; set; }
        public List<WorkloadUsage> Usages { get; set; }
    }

    public class UserData
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string Department { get; set; }
        public string ManagerId { get; set; }
        public string UserPrincipalName { get; set; }
    }

    public class WorkloadUsage
    {
        public string Workload { get; set; }
        public double Usage { get; set; }
        public int ActivityCount { get; set; }
    }
}
