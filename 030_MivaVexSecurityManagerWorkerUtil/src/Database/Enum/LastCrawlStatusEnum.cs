namespace MivaVex.SecurityManager.WorkerUtils.Database.Enum
{
    /// <summary>
    /// Outcome of a site's most recent crawl.
    /// </summary>
    public enum LastCrawlStatusEnum
    {
        Ok = 0,
        Error = 1,

        // Names the workers use for the outcomes above: each stands for the same value.
        OK = Ok,
        Success = Ok,
        Completed = Ok,
        Failed = Error
    }
}
