using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Principal
{
    /// <summary>
    /// A principal as the people picker shows and returns it. Id is the directory or SharePoint
    /// id as text; DisplayId is the login name the principal is resolved by.
    /// </summary>
    [TypeScript]
    public class PeoplePickerPrincipalDTO
    {
        public string Id { get; set; }
        public string DisplayId { get; set; }
        public string DisplayName { get; set; }
        [TypeScriptIsNullable]
        public string Email { get; set; }
        [TypeScriptIsNullable]
        public string Description { get; set; }
        public PrincipalTypeEnum PrincipalType { get; set; }
        [TypeScriptIsNullable]
        public SecurityGroupTypeEnum? GroupType { get; set; }
        /// <summary>
        /// The same value as GroupType, under the name the Graph people picker sets.
        /// </summary>
        [TypeScriptIgnore]
        public SecurityGroupTypeEnum? SecurityGroupType { get => GroupType; set => GroupType = value; }
        public bool IsExternalUser { get; set; }
        [TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }
        public bool IsDeleted { get; set; }
        public int SiteId { get; set; }
    }
}
