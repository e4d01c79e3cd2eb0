using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum ArtificialGroupTypeEnum
    {
        [Description("Site Admins")] SiteAdministrators = 0,
        [Description("Sharing Link")] SharingLinks = 1,
        /// <summary>
        /// Special has no Description, unlike the other members.
        /// </summary>
        Special = 2,
        [Description("Group Members")] CustomGroupMembers = 3,
        [Description("Group Owners")] CustomGroupOwners = 4
    }
}
