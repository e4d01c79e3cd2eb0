/*
 * Request to resolve one or more alert history entries by id, with an optional comment.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.DTO.Alerts
{
    [TypeScriptGenerationAttribute.TypeScript]
    public class ResolveAlertDTO
    {
        public List<Guid> AlertInstanceHistoryIds { get; set; }
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public string Comment { get; set; }
    }
}
