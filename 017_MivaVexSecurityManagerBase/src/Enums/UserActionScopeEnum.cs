/*
 * Three action scopes, 1 to 3; only PermissionsReview has a label, and none is 0.
 */
namespace MivaVex.SecurityManager.Base.Enums
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;
    [TypeScript]
    public enum UserActionScopeEnum
    {
        [Description("Access Review")]
        PermissionsReview = 1,
        Governance = 2,
        Object = 3
    }
}
