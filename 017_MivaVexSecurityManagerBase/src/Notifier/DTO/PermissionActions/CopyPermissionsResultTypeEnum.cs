using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.PermissionActions
{
    /// <summary>
    /// Outcome kind of a copy permissions action; exported to TypeScript.
    /// </summary>
    [TypeScript]
    public enum CopyPermissionsResultTypeEnum
    {
        Copy,
        Transfer,
        GroupActionFailure
    }
}
