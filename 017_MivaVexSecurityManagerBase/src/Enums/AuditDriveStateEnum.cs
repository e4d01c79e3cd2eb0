using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum AuditDriveStateEnum
    {
        Ok = 0,
        Warning = 1,
        Critical = 2,

        // Names other parts use for the members above: each stands for the same value.
        Enabled = Ok
    }
}
