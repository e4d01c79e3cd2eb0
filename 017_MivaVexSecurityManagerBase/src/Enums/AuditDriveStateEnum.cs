using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum AuditDriveStateEnum
    {
        Ok = 0,
        Warning = 1,
        Critical = 2
    }
}
