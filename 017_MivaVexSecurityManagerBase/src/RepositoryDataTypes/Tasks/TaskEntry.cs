/*
 * Holds a task's ID, tenant, user, category, completion date and status, with the status kept as a
 * plain int.
 */
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    public class TaskEntry
    {
        public int Id { get; set; }
        public int TenantId { get; set; }

        public int UserId { get; set; }
        public int CategoryId { get; set; }

        public DateTime? CompletedDate { get; set; }

        public int Status { get; set; }
    }
}
