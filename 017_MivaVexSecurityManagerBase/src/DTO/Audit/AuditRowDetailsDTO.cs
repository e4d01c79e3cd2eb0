/*
 * Audit row property and its value. The display name comes from SplitByCase on PropertyName, or is
 * null when the name is null.
 */
using System;
namespace MivaVex.SecurityManager.Base.DTO.Audit
{
    [TypeScriptGenerationAttribute.TypeScript]
    public class AuditRowDetailsDTO
    {
        public string PropertyName { get; set; }
        public string PropertyDisplayName => PropertyName?.SplitByCase();
        public object Value { get; set; }
    }
}
