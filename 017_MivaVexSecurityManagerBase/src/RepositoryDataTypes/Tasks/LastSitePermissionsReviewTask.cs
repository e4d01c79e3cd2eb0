/*
 * Carries a site's latest permissions-review task: its ID, status and due date, plus a UserHasTask
 * flag.
 */
using System;
using MivaVex.SecurityManager.Base.Enums.Tasks;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    public class LastSitePermissionsReviewTask
    {
        public int TaskId { get; set; }

        public TaskStatusEnum Status { get; set; }

        public DateTime ReviewDueDate { get; set; }

        public bool UserHasTask { get; set; }
    }
}
