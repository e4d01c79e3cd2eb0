using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    /// <summary>
    /// A permissions review of a tenant: requested on RequestDate, due on DueDate.
    /// </summary>
    public class PermissionsReviewDto
    {
        public int Id { get; set; }
        public int TenantId { get; set; }
        public Guid TenantGuid { get; set; }
        public DateTime RequestDate { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime? ManualReminderSentDateTimeUtc { get; set; }
    }
}
