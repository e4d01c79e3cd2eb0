/*
 * Record of one user action run: ids, URL, job type, state, start time, and initial and later
 * details as untyped objects. ExecutionEndTime and Details are nullable in the generated
 * TypeScript.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier
{
    [TypeScript]
    public class UserActionDataDTO
    {
        public int Id { get; set; }
        public int TenantDatabaseId { get; set; }
        public string Url { get; set; }
        public ProgressJobTypeEnum Type { get; set; }
        public ProgressActionStateEnum State { get; set; }
        public DateTime ExecutionStartTime { get; set; }
        [TypeScriptIsNullable]
        public DateTime? ExecutionEndTime { get; set; }
        public object InitialDetails { get; set; }
        [TypeScriptIsNullable]
        public object Details { get; set; }
    }
}
