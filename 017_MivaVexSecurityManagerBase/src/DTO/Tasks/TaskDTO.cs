/*
 * Base for the task DTOs: id, optional user id, status, and requested and completed dates. Each
 * concrete task type fixes the abstract category.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public abstract class TaskDTO
    {
        public int Id { get; set; }

        [TypeScriptIsNullable] public int? UserId { get; set; }

        public abstract TaskCategoryEnum Category { get; }

        public TaskStatusEnum Status { get; set; } 

        public DateTime RequestedDate { get; set; }

        /// <summary>
        /// Nullable, unlike RequestedDate.
        /// </summary>
        public DateTime? CompletedDate { get; set; }

    }
}
