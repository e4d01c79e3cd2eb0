/*
 * Describes permission changes found for a review: whether any were detected, whether this is the
 * first review, and the date changes are counted from. All three are nullable.
 */
using System;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class PermissionsChangesDetectionDTO
    {
        [TypeScriptIsNullable]
        public bool? AreChangesDetected { get; set; } 

        [TypeScriptIsNullable]
        public bool? IsFirstReview { get; set; } 

        [TypeScriptIsNullable]
        public DateTime? ChangesDetectedFrom { get; set; }
    }
}
