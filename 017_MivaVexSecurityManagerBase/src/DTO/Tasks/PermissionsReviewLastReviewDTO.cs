/*
 * Carries the date of the most recent permissions review as a nullable value.
 */
using System;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class PermissionsReviewLastReviewDTO
    {
        [TypeScriptIsNullable]
        public DateTime? LastReviewDate { get; set; }
    }
}
