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
        GroupActionFailure,
        CopyToSecurityGroup = 3,

        // Names other parts use for the members above: each stands for the same value.
        CopyPermissions = Copy,
        TransferPermissions = Transfer
    }
}
