using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.PermissionActions
{
    /// <summary>
    /// Why adding or removing a site admin failed; exported to TypeScript, so renames change the
    /// client.
    /// </summary>
    [TypeScript]
    public enum AddRemoveAdminFailedActionReasonEnum
    {
        FailedToRemovePrimaryAdmin,
        FailedToEnsureUser,
        NotAdmin,

        // Names other parts use for the members above: each stands for the same value.
        CannotBeEnsured = FailedToEnsureUser
    }
}
