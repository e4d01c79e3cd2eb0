/*
 * Carries the audit actions filter choice, a selected option plus an optional list of specific
 * action names, and is marked for TypeScript generation with SpecificActions nullable.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Filters.Enums;

namespace MivaVex.SecurityManager.Business.Filters.DTOs
{
    [TypeScript]


    public class AuditActionsFilterDTO
    {
        public AuditActionsFilterEnum SelectedOption { get; set; }
        [TypeScriptIsNullable]
        public IEnumerable<string> SpecificActions { get; set; }
    }
}
