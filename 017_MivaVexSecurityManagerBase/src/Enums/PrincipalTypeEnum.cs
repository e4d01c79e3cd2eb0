using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    /// <summary>
    /// The numbers are not consecutive; for example 17 is 16 plus 1 and 33 is 32 plus 1, so stored
    /// values must be kept exactly as given.
    /// </summary>
    [TypeScript]
    public enum PrincipalTypeEnum
    {
        [Description("User")] User = 2,
        [Description("SharePoint Group")] SharePointGroup = 3,
        [Description("Security Group")] SecurityGroup = 5,
        [Description("Microsoft 365 Group")] O365Group = 9,
        [Description("Teams Group")] TeamsGroup = 17,
        [Description("Azure AD Administrator Role")] AdminRoles = 33,
        [Description("Point Service Principal")] PointServicePrincipal = 65
    }

    
}
