/*
 * Holds one permissions-review task's ID, a display name and email, the site type and a count.
 */
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    public class PermissionsReviewTaskEntry
    {
        public int TaskId { get; set; }

        public string DisplayName { get; set; }

        public string Email { get; set; }

        public SiteTypeEnum SiteType { get; set; }

        public int Count { get; set; }
    }
}
