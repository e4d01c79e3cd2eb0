using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums.UserActions
{
    /// <summary>
    /// Implicit 0 to 2 by position.
    /// </summary>
    [TypeScript]
    public enum ManageUserPermissionsActionEnum
    {
        Add,
        Edit,
        AddToGroup,

        // Names other parts use for the members above: each stands for the same value.
        AddPermission = Add,
        EditPermission = Edit,
        AddUserToSpGroup = AddToGroup
    }
}
