/*
 * Status and IsCompleted are separate fields and nothing here keeps them in step; the completer's
 * id, name and time are nullable, so a row can carry no completer.
 */
using System;
using MivaVex.SecurityManager.Base.Enums.Tasks;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    /// <summary>
    /// Who completed a site's permissions review, and when.
    /// </summary>
    public class CompletedActionDTO
    {
        public int PermissionsReviewId { get; set; }
        public TaskStatusEnum Status { get; set; }
        public bool IsCompleted { get; set; }
        public int? CompletedByUserId { get; set; }
        public string CompletedByName { get; set; }
        public DateTime? CompletedOn { get; set; }
    }
}
