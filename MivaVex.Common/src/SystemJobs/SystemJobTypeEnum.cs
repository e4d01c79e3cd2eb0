namespace MivaVex.Common.SystemJobs
{
    /// <summary>
    /// Numbering starts at 1, so the default value 0 names no job.
    /// </summary>
    public enum SystemJobTypeEnum
    {
        DataRetention = 1,
        GovernanceAgent = 2,
        SendSubscriptions = 3,
        IndexMaintenance = 4,
        SharePointAnalytics = 5,
        DatabaseAnalytics = 6,
        SearchAnalytics = 7
    }
}
