/*
 * A permission review task for a site, with a due date, completed-of-total progress and a flag for
 * manual requests.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class PermissionReviewTaskDTO : TaskDTO
    {
        [TypeScriptIgnore]
        public override TaskCategoryEnum Category => TaskCategoryEnum.PermissionOverview;

        [TypeScriptIsNullable]
        public string SiteName { get; set; }

        public DateTime DueDate { get; set; }

        public int? Completed { get; set; }

        public int Total { get; set; }

        public bool IsManual { get; set; }

    }
}
