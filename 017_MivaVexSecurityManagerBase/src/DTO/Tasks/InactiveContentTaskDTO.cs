/*
 * Describes one inactive-content task for a site: its due date, optional days inactive and display
 * name. Once the task is done, it also holds the chosen action and who completed it.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class InactiveContentTaskDTO : TaskDTO
    {
        /// <summary>
        /// Fixed to LifecycleManagement for every instance and left out of the generated TypeScript
        /// type.
        /// </summary>
        [TypeScriptIgnore]
        public override TaskCategoryEnum Category => TaskCategoryEnum.LifecycleManagement;

        public int SiteId { get; set; }
        public DateTime DueDate { get; set; }
        [TypeScriptIsNullable]
        public int? DaysInactive { get; set; }
        public string ResourceDisplayName { get; set; }
        [TypeScriptIsNullable]
        public InactiveContentActionsEnum? CompletedAction { get; set; }
        [TypeScriptIsNullable]
        public string CompletedBy { get; set; }
    }
}
