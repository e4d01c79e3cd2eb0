namespace MivaVex.SecurityManager.WorkerUtils.Database.Enum
{
    /// <summary>
    /// Outcome of a site's most recent crawl.
    /// </summary>
    public enum LastCrawlStatusEnum
    {
        Ok = 0,
        Error = 1
    }
}
