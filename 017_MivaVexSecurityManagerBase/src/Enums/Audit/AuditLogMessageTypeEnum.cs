/*
 * Five audit log message kinds numbered 0 to 4; Started is 0, the default.
 */
namespace MivaVex.SecurityManager.Base.Enums.Audit
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

    public enum AuditLogMessageTypeEnum
    {
        Started = 0,
        Finished = 1,
        Loading = 2,
        Info = 3,
        Progress = 4
    }
}
