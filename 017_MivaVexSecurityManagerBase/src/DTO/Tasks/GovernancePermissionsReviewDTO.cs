/*
 * Adds reminder state to a permission review task. It records whether automatic reminders are on
 * and their mail date, and who sent a manual reminder and when; all three manual fields are
 * nullable.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class GovernancePermissionsReviewDTO : PermissionReviewTaskDTO
    {
        public bool IsAutomaticReminderEnabled { get; set; }

        public DateTime AutomaticReminderMailDate { get; set; }

        [TypeScriptIsNullable]
        public string ManualReminderSentByDisplayName { get; set; }

        [TypeScriptIsNullable]
        public int? ManualReminderSentByPrincipalId { get; set; }

        [TypeScriptIsNullable]
        public DateTime? ManualReminderSentTime { get; set; }
    }
}
