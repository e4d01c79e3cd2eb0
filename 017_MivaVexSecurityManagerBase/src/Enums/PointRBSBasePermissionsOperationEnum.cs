using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    /// <summary>
    /// Chooses whether a set of required flag bits must all be present or whether any single one is
    /// enough.
    /// </summary>
    [TypeScript]
    public enum PointRBSBasePermissionsOperationEnum
    {
        HasAllPermissions = 0,
        HasAnyPermission = 1,

        // Names other parts use for the members above: each stands for the same value.
        HasAll = HasAllPermissions,
        Export = HasAllPermissions,
        READ = HasAllPermissions,
        HasAny = HasAnyPermission,
        Or = HasAnyPermission
    }
}
