namespace MivaVex.SecurityManager.Base.Enums
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

    /// <summary>
    /// This list holds only three values. It numbers its own members separately from
    /// RemoveAccessActionTypeEnum.
    /// </summary>
    [TypeScript]
    public enum RemoveUserActionTypeEnum
    {
        RemovedFromSite = 0,
        RemovedFromUnifiedGroupOwners = 1,
        RemovedFromUnifiedGroupMembers = 2,

        // Names other parts use for the members above: each stands for the same value.
        PermissionRemove = RemovedFromSite
    }
}
