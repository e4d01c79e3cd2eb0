using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    /// <summary>
    /// Additional data of a permissions review task, keyed by the task id: the site, the review's
    /// dates and how many of its items are done.
    /// </summary>
    public class PermissionsReviewTaskDbReturn
    {
        public int Id { get; set; }
        public string SiteName { get; set; }
        public DateTime RequestDate { get; set; }
        public DateTime DueDate { get; set; }
        public int Completed { get; set; }
        public int Total { get; set; }
        public bool IsManual { get; set; }
    }
}
