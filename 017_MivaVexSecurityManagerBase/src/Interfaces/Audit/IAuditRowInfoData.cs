/*
 * AuditInfoType is read-only, so each implementation fixes it, while the AuditItem string list
 * stays settable.
 */
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.Interfaces.Audit
{
    [TypeScript]
    public interface IAuditRowInfoData
    {
        AuditInfoEnum AuditInfoType { get; }
        List<string> AuditItem { get; set; }
    }
}
